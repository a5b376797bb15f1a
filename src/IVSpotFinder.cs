using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using Newtonsoft.Json;
using UnityEngine;

namespace Anaglyph.iVolf
{
    /// <summary>
    /// The photo spots of the current 2D hole: where each panorama was taken, whether it is a
    /// cubemap or a 360 image, and its image path on the map CDN.
    /// </summary>
    public class IVSpotFinder
    {
        /// <summary>
        /// One photo spot; it covers the ground within radius of its position.
        /// </summary>
        [Serializable]
        public class Spot
        {
            public float x;
            public float y;
            public float z;
            public float radius;
            public bool cubemap;
            public string image;

            public Vector3 Position => new Vector3(x, y, z);
        }

        [Serializable]
        private class HoleSpots
        {
            public List<Spot> spots = new List<Spot>();
        }

        /// <summary>
        /// Within this distance of the cup the 360 image of a spot is used when there is one.
        /// </summary>
        public const float VIEW_360_DISTANCE = 30f;

        private List<Spot> _spots = new List<Spot>();
        private int _courseNum;

        #region Public Methods
        /// <summary>
        /// Loads the hole's spot list from the map CDN (course key/holeNN.json). A failed load
        /// opens the error popup and tries again on retry.
        /// </summary>
        public IEnumerator GetHoleJson(int courseNum)
        {
            string courseKey = IVGolfCourseManager.Instance.CurrentGCInfo.key;
            string url = $"{IVConfig.IV_GET_MAP_CDN_TEXT}{courseKey}/hole{courseNum:00}.json";

            while (true)
            {
                HTTPResponse response = null;
                yield return IVCubemapController.Request(url, resp => response = resp);

                if (response != null && response.IsSuccess)
                {
                    var holeSpots = JsonConvert.DeserializeObject<HoleSpots>(response.DataAsText);
                    _spots = holeSpots?.spots ?? new List<Spot>();
                    _courseNum = courseNum;
                    Debug.Log($"Hole spots loaded: {url} ({_spots.Count})");
                    yield break;
                }

                bool retry = false;
                var exception = new Exception($"Hole spot data not loaded: {url} ({response?.StatusCode})");
                IVErrorManager.Instance.RaiseError(new IVException(default, IVErrorWork.Download, exception),
                    new IVRetryCallback(() => retry = true, IVRetryCallback.QuitType.GoToMain));
                yield return new WaitUntil(() => retry);
            }
        }

        /// <summary>
        /// The nearest spot of the kind that covers pos: its image (a local key when isLocal, else
        /// the map CDN address) and its position in imageCenterPos. Null when no spot covers pos
        /// or another hole is loaded.
        /// </summary>
        public string FindSpot(Vector3 pos, bool useCubemap, int courseNum, ref Vector3 imageCenterPos, bool isLocal)
        {
            if (courseNum != _courseNum)
            {
                Debug.LogError($"Spots of hole {_courseNum} loaded, hole {courseNum} asked");
                return null;
            }

            var spot = FindCoveringSpot(pos, useCubemap);
            if (spot == null)
            {
                return null;
            }

            imageCenterPos = spot.Position;
            return isLocal ? spot.image : IVConfig.IV_GET_MAP_CDN_TEXT + spot.image;
        }

        /// <summary>
        /// True when pos is shown by a cubemap: false only near the cup where a 360 spot covers it.
        /// </summary>
        public bool GetImageType(Vector3 pos, Vector3 holePos)
        {
            if (IVUtil.DistanceXZ(pos, holePos) > VIEW_360_DISTANCE)
            {
                return true;
            }
            return FindCoveringSpot(pos, false) == null;
        }
        #endregion

        #region Private Methods
        private Spot FindCoveringSpot(Vector3 pos, bool useCubemap)
        {
            Spot nearest = null;
            float nearestDistance = float.MaxValue;
            foreach (var spot in _spots)
            {
                if (spot.cubemap != useCubemap)
                {
                    continue;
                }
                float distance = IVUtil.DistanceXZ(pos, spot.Position);
                if (distance <= spot.radius && distance < nearestDistance)
                {
                    nearest = spot;
                    nearestDistance = distance;
                }
            }
            return nearest;
        }
        #endregion
    }
}
