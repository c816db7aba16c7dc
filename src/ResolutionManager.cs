/*
 * Builds the list of screen resolutions the menu can offer: the entries from three fixed
 * aspect-ratio tables that fit within the native resolution, plus the native one itself. The list
 * is cached and regenerated when the cache is empty or TestNative reports a change. The native
 * resolution is taken from the last entry of Screen.resolutions, and SetResolution only forwards
 * to Screen.SetResolution.
 */
using System.Collections.Generic;
using UnityEngine;


public class ResolutionManager : MonoBehaviour
{
    /// <summary>
    /// Cached result of GenerateList, returned by GetList and available.
    /// </summary>
    private static List<ShortRes> s_listCache;
    /// <summary>
    /// Native resolution as last read by TestNative; GenerateList and supported(res) compare
    /// against it.
    /// </summary>
    private static ShortRes s_lastNative;

    /// <summary>
    /// Each table is in ascending order. GetValidResolutions depends on this, because it stops at
    /// the first entry that does not fit.
    /// </summary>
    private static ShortRes[] s_resolutions4_3 = new ShortRes[] {
        new ShortRes(640, 480),
        new ShortRes(800, 600),
        new ShortRes(960, 720),
        new ShortRes(1024, 768),
        new ShortRes(1280, 960),
        new ShortRes(1400, 1050),
        new ShortRes(1440, 1080),
        new ShortRes(1600, 1200),
        new ShortRes(1856, 1392),
        new ShortRes(1920, 1440),
        new ShortRes(2048, 1536)
        };
    private static ShortRes[] s_resolutions16_10 = new ShortRes[] {
        new ShortRes(1280, 800),
        new ShortRes(1440, 900),
        new ShortRes(1680, 1050),
        new ShortRes(1920, 1200),
        new ShortRes(2560, 1600)
    };
    private static ShortRes[] s_resolutions16_9 = new ShortRes[] {
        new ShortRes(1024, 576),
        new ShortRes(1152, 648),
        new ShortRes(1280, 720),
        new ShortRes(1366, 768),
        new ShortRes(1600, 900),
        new ShortRes(1920, 1080),
        new ShortRes(2560, 1440),
        new ShortRes(3840, 2160)
    };


    public static List<ShortRes> available
    {
        get
        {
            return GetList();
        }
    }
    public static ShortRes defaultResolution
    {
        get
        {
            return nativeResolution;
        }
    }


    public struct ShortRes
    {
        public int width;
        public int height;

        public ShortRes(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Equal when both width and height match.
        /// </summary>
        public override bool Equals(object o)
        {
            if (o == null)
            {
                return false;
            }
            else
            {
                ShortRes test = (ShortRes)o;

                return (width == test.width && height == test.height);
            }
        }

        /// <summary>
        /// Sum of the two sides; for example, 1280x720 hashes to 2000. Equal values always get
        /// equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return width + height;
        }

        /// <summary>
        /// For example, "1920x1080".
        /// </summary>
        public override string ToString()
        {
            return width + "x" + height;
        }

        public static bool operator ==(ShortRes c1, ShortRes c2)
        {
            return c1.Equals(c2);
        }
        public static bool operator !=(ShortRes c1, ShortRes c2)
        {
            return !c1.Equals(c2);
        }
    }

    /// <summary>
    /// A resolution fits when neither side exceeds the current native one; for example, 2560x1440
    /// does not fit a 1920x1080 native.
    /// </summary>
    public static bool IsSupported(ShortRes resolution)
    {
        return supported(resolution, nativeResolution);
    }
    /// <summary>
    /// Index of the native resolution in the list, or -1 when it is absent.
    /// </summary>
    public static int IndexOf()
    {
        return IndexOf(nativeResolution);
    }
    public static int IndexOf(int width, int height)
    {
        return IndexOf(new ShortRes(width, height));
    }
    public static int IndexOf(ShortRes res)
    {
        return FindIndex(res, GetList());
    }


    private static List<ShortRes> GetList()
    {
        // TestNative is evaluated first, so s_lastNative is refreshed before GenerateList reads
        // it.
        if (!TestNative() || s_listCache == null || s_listCache.Count == 0)
        {
            s_listCache = GenerateList();
        }

        if (s_listCache.Count == 0)
        {
            Debug.LogError("Apparently we do not have any resolutions.");
        }

        return s_listCache;
    }
    /// <summary>
    /// Example with a 1920x1080 native: the 4:3 table adds 640x480 through 1440x1080 and stops at
    /// 1600x1200, 16:10 adds up to 1680x1050, and 16:9 adds up to 1920x1080. The list is grouped by
    /// table, not sorted overall.
    /// </summary>
    private static List<ShortRes> GenerateList()
    {
        List<ShortRes> res = new List<ShortRes>();
        GetValidResolutions(s_resolutions4_3, ref res);
        GetValidResolutions(s_resolutions16_10, ref res);
        GetValidResolutions(s_resolutions16_9, ref res);

        // Adds the native resolution when no table holds it, so it is always offered; in the
        // 1920x1080 example it is already present.
        if (FindIndex(s_lastNative, res) == -1)
        {
            res.Add(s_lastNative);
        }

        return res;
    }
    private static void GetValidResolutions(ShortRes[] source, ref List<ShortRes> list)
    {
        for (int i = 0; i < source.Length; i++)
        {
            if (supported(source[i]))
            {
                list.Add(source[i]);
            }
            else
            {
                break;
            }
        }
    }
    private static bool supported(ShortRes res)
    {
        return supported(res, s_lastNative);
    }
    private static bool supported(ShortRes res, ShortRes native)
    {
        return (res.width <= native.width && res.height <= native.height);
    }


    private static bool TestNative()
    {
        ShortRes curRes = nativeResolution;
        bool dif = curRes != nativeResolution;

        s_lastNative = curRes;

        return dif;
    }


    private static ShortRes nativeResolution
    {
        get
        {
            // The last entry of Screen.resolutions is taken as native.
            Resolution curRes = Screen.resolutions[Screen.resolutions.Length - 1];
            return new ShortRes(curRes.width, curRes.height);
        }
    }


    /// <summary>
    /// Linear search using ShortRes equality; returns -1 when absent.
    /// </summary>
    private static int FindIndex(ShortRes res, List<ShortRes> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (res == list[i])
            {
                return i;
            }
        }

        return -1;
    }


    public static void SetResolution(ShortRes resolution, bool isFullscreen)
    {
        SetResolution(resolution.width, resolution.height, isFullscreen);
    }
    public static void SetResolution(int width, int height, bool isFullscreen)
    {
        Screen.SetResolution(width, height, isFullscreen);
    }
}
