using System.Globalization;
using UnityEngine;

namespace Util
{
    public static class Utility
    {
        /// <summary>
        /// The main camera's orthographic view in world units, centred on the camera.
        /// </summary>
        public static Bounds GetCameraBounds()
        {
            Camera camera = Camera.main;
            float height = camera.orthographicSize * 2;
            return new Bounds(camera.transform.position, new Vector3(height * camera.aspect, height, 0));
        }

        public static int RandomSign()
        {
            return Random.Range(0, 2) * 2 - 1;
        }

        /// <summary>
        /// 999 stays "999", 1500 becomes "1.5K", then M and B.
        /// </summary>
        public static string KiloFormat(this long num)
        {
            if (num >= 1000000000) return (num / 1e9).ToString("0.#", CultureInfo.InvariantCulture) + "B";
            if (num >= 1000000) return (num / 1e6).ToString("0.#", CultureInfo.InvariantCulture) + "M";
            if (num >= 1000) return (num / 1e3).ToString("0.#", CultureInfo.InvariantCulture) + "K";
            return num.ToString(CultureInfo.InvariantCulture);
        }
    }
}
