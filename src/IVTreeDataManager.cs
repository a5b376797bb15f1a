using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Keeps the tree data (the colour of each tree kind of the 3D vegetation), loaded from the
/// "tree_datas" data file.
/// </summary>
public class IVTreeDataManager : SingletonMonoBehaviour<IVTreeDataManager>
{
    [Serializable]
    public class TreeData
    {
        public string id;
        /// <summary>
        /// r, g, b from 0 to 1.
        /// </summary>
        public float[] color;

        public Color Color => new Color(color[0], color[1], color[2], 1f);
    }

    public const string TREE_DATA_KEY = "tree_datas";

    private readonly Dictionary<string, TreeData> _treeDatas = new Dictionary<string, TreeData>();

    #region Public Methods
    /// <summary>
    /// Loads the tree data; onDone runs once it is kept. A failed load shows the error popup, whose
    /// retry restarts the intro.
    /// </summary>
    public IEnumerator GetTreeDatasFromAddressable(Action onDone)
    {
        bool loaded = false;
        yield return StartCoroutine(IVAddressableManager.Instance.LoadAssetAsync<TextAsset>(TREE_DATA_KEY, true,
            (TextAsset result) =>
            {
                _treeDatas.Clear();
                foreach (var data in JsonConvert.DeserializeObject<List<TreeData>>(result.text))
                {
                    _treeDatas[data.id] = data;
                }
                loaded = true;
            }, new IVRetryCallback(() => IVSceneController.Instance.Restart(), IVRetryCallback.QuitType.Quit)));

        if (loaded)
        {
            onDone?.Invoke();
        }
    }

    /// <summary>
    /// The data of a tree kind, or null when there is none.
    /// </summary>
    public TreeData GetTreeData(string id)
    {
        return _treeDatas.TryGetValue(id, out var data) ? data : null;
    }
    #endregion
}
