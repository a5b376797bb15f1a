using System;
using System.Collections;
using BestHTTP;
using UnityEngine;

/// <summary>
/// Shows panorama cubes: the shot view, the bound (landing) view and the view past the cup (DGC)
/// used by the replay. Each cube gets its image and is placed where the image was taken.
/// </summary>
public class IVCubemapController : MonoBehaviour
{
    public enum Cube
    {
        ShotCube,
        BoundCube,
        DGCCube,
    }

    private const string TEXTURE_PROPERTY = "_Tex";

    [SerializeField] private Renderer _shotCube;
    [SerializeField] private Renderer _boundCube;
    [SerializeField] private Renderer _dgcCube;

    private readonly string[] _localKeys = new string[3];

    public Vector3 DGCCubePosition => _dgcCube.transform.position;

    #region Public Methods
    /// <summary>
    /// Loads the shot image (a local addressable when isLocal, else from the map CDN), places the
    /// shot cube at position and shows it.
    /// </summary>
    public IEnumerator SetupShotCubemap(string path, Vector3 position, bool isLocal)
    {
        yield return SetupCubemap(Cube.ShotCube, path, position, isLocal);
        ToggleCubemap(Cube.ShotCube);
    }

    /// <summary>
    /// Loads the landing image, places the bound cube at position and shows it.
    /// </summary>
    public IEnumerator SetupBoundCubemap(string path, Vector3 position, bool isLocal)
    {
        yield return SetupCubemap(Cube.BoundCube, path, position, isLocal);
        ToggleCubemap(Cube.BoundCube);
    }

    /// <summary>
    /// Loads the image past the cup and places the DGC cube; the replay shows it later.
    /// </summary>
    public IEnumerator SetupDGCCubemap(string path, Vector3 position, bool isLocal)
    {
        yield return SetupCubemap(Cube.DGCCube, path, position, isLocal);
    }

    /// <summary>
    /// Shows that cube only.
    /// </summary>
    public void ToggleCubemap(Cube cube)
    {
        foreach (Cube c in Enum.GetValues(typeof(Cube)))
        {
            GetCube(c).gameObject.SetActive(c == cube);
        }
    }

    public void Hide()
    {
        foreach (Cube c in Enum.GetValues(typeof(Cube)))
        {
            GetCube(c).gameObject.SetActive(false);
        }
    }
    #endregion

    #region Public Static Methods
    /// <summary>
    /// Fetches an image from a map CDN address; onLoaded gets null (and the error is logged) when
    /// it cannot be fetched.
    /// </summary>
    public static IEnumerator LoadRemoteTexture(string url, Action<Texture2D> onLoaded)
    {
        HTTPResponse response = null;
        yield return Request(url, resp => response = resp);

        if (response == null || !response.IsSuccess)
        {
            Debug.LogError($"Image not loaded: {url} ({response?.StatusCode})");
            onLoaded(null);
            yield break;
        }

        onLoaded(DecodePngTexture(response.Data, url));
    }

    /// <summary>
    /// Sends a GET to a map CDN address and waits for the answer; onResponse gets null when
    /// nothing answered.
    /// </summary>
    public static IEnumerator Request(string url, Action<HTTPResponse> onResponse)
    {
        bool done = false;
        new HTTPRequest(new Uri(url), (request, resp) =>
        {
            onResponse(resp);
            done = true;
        }).Send();
        yield return new WaitUntil(() => done);
    }

    /// <summary>
    /// A texture of the PNG's size (read from its header); the pixels stay blank, as nothing here
    /// draws them. Null, logged, for data that is not a PNG.
    /// </summary>
    public static Texture2D DecodePngTexture(byte[] data, string name)
    {
        byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
        bool isPng = data != null && data.Length >= 24;
        for (int i = 0; isPng && i < signature.Length; i++)
        {
            isPng = data[i] == signature[i];
        }
        if (!isPng)
        {
            Debug.LogError($"Not a PNG image: {name}");
            return null;
        }

        int width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
        int height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
        var texture = new Texture2D(width, height);
        texture.name = name;
        return texture;
    }
    #endregion

    #region Private Methods
    private Renderer GetCube(Cube cube)
    {
        switch (cube)
        {
            case Cube.ShotCube:
                return _shotCube;
            case Cube.BoundCube:
                return _boundCube;
            default:
                return _dgcCube;
        }
    }

    /// <summary>
    /// A local image's handle is kept while the cube shows it and released when the cube gets the
    /// next one. Without a path the cube is only moved.
    /// </summary>
    private IEnumerator SetupCubemap(Cube cube, string path, Vector3 position, bool isLocal)
    {
        var renderer = GetCube(cube);
        Texture texture = null;

        if (string.IsNullOrEmpty(path))
        {
            Debug.LogError($"No image for {cube} at {position}");
        }
        else if (isLocal)
        {
            string previousKey = _localKeys[(int)cube];
            yield return StartCoroutine(IVAddressableManager.Instance.LoadAssetAsync<Texture>(path, false,
                result => texture = result, null));
            if (previousKey != null && previousKey != path)
            {
                IVAddressableManager.Instance.ReleaseAsset(previousKey);
            }
            _localKeys[(int)cube] = path;
        }
        else
        {
            yield return StartCoroutine(LoadRemoteTexture(path, result => texture = result));
        }

        if (texture != null)
        {
            renderer.material.SetTexture(TEXTURE_PROPERTY, texture);
        }
        renderer.transform.position = position;
    }
    #endregion
}
