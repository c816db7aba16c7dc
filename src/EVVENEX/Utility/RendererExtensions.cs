/*
 * Projects a collider's world-space bounds onto the screen to get a pixel rectangle, optionally
 * kept inside a border. The main camera is looked up lazily and cached, and GetScreenRectClamped
 * builds on GetScreenRect.
 */
using UnityEngine;

namespace EVVENEX.Utility
{
    public static class RendererExtensions
    {
        private static Camera s_camera;

        private static Camera camera
        {
            get
            {
                // Unity's null check also catches a destroyed camera, so the cache fetches
                // Camera.main again after that.
                if (s_camera == null)
                {
                    s_camera = Camera.main;
                }
                return s_camera;
            }
        }

        public static Rect GetScreenRect(this Collider collider)
        {
            var bounds = collider.bounds;
            var center = bounds.center;
            var extents = bounds.extents;
            // Projects each of the eight corners of the axis-aligned box and keeps a running min
            // and max of x and y; the Vector2 cast drops depth.
            var min = (Vector2) camera.WorldToScreenPoint(new Vector3(center.x - extents.x, center.y - extents.y, center.z - extents.z));
            var max = min;
            var screenPoint = camera.WorldToScreenPoint(new Vector3(center.x + extents.x, center.y - extents.y, center.z - extents.z));
            // !(a < b) ? b : a picks the smaller value for min, and the mirrored form picks the
            // larger for max; for example, corners at x 100 and 140 give min 100 and max 140.
            min = new Vector2(!(min.x < screenPoint.x) ? screenPoint.x : min.x, !(min.y < screenPoint.y) ? screenPoint.y : min.y);
            max = new Vector2(!(max.x > screenPoint.x) ? screenPoint.x : max.x, !(max.y > screenPoint.y) ? screenPoint.y : max.y);
            screenPoint = camera.WorldToScreenPoint(new Vector3(center.x - extents.x, center.y - extents.y, center.z + extents.z));
            min = new Vector2(!(min.x < screenPoint.x) ? screenPoint.x : min.x, !(min.y < screenPoint.y) ? screenPoint.y : min.y);
            max = new Vector2(!(max.x > screenPoint.x) ? screenPoint.x : max.x, !(max.y > screenPoint.y) ? screenPoint.y : max.y);
            screenPoint = camera.WorldToScreenPoint(new Vector3(center.x + extents.x, center.y - extents.y, center.z + extents.z));
            min = new Vector2(!(min.x < screenPoint.x) ? screenPoint.x : min.x, !(min.y < screenPoint.y) ? screenPoint.y : min.y);
            max = new Vector2(!(max.x > screenPoint.x) ? screenPoint.x : max.x, !(max.y > screenPoint.y) ? screenPoint.y : max.y);
            screenPoint = camera.WorldToScreenPoint(new Vector3(center.x - extents.x, center.y + extents.y, center.z - extents.z));
            min = new Vector2(!(min.x < screenPoint.x) ? screenPoint.x : min.x, !(min.y < screenPoint.y) ? screenPoint.y : min.y);
            max = new Vector2(!(max.x > screenPoint.x) ? screenPoint.x : max.x, !(max.y > screenPoint.y) ? screenPoint.y : max.y);
            screenPoint = camera.WorldToScreenPoint(new Vector3(center.x + extents.x, center.y + extents.y, center.z - extents.z));
            min = new Vector2(!(min.x < screenPoint.x) ? screenPoint.x : min.x, !(min.y < screenPoint.y) ? screenPoint.y : min.y);
            max = new Vector2(!(max.x > screenPoint.x) ? screenPoint.x : max.x, !(max.y > screenPoint.y) ? screenPoint.y : max.y);
            screenPoint = camera.WorldToScreenPoint(new Vector3(center.x - extents.x, center.y + extents.y, center.z + extents.z));
            min = new Vector2(!(min.x < screenPoint.x) ? screenPoint.x : min.x, !(min.y < screenPoint.y) ? screenPoint.y : min.y);
            max = new Vector2(!(max.x > screenPoint.x) ? screenPoint.x : max.x, !(max.y > screenPoint.y) ? screenPoint.y : max.y);
            screenPoint = camera.WorldToScreenPoint(new Vector3(center.x + extents.x, center.y + extents.y, center.z + extents.z));
            min = new Vector2(!(min.x < screenPoint.x) ? screenPoint.x : min.x, !(min.y < screenPoint.y) ? screenPoint.y : min.y);
            max = new Vector2(!(max.x > screenPoint.x) ? screenPoint.x : max.x, !(max.y > screenPoint.y) ? screenPoint.y : max.y);
            // Width and height are max minus min, in screen pixels with the origin at bottom-left;
            // for example, x from 100 to 140 gives width 40.
            return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
        }

        public static Rect GetScreenRectClamped(this Collider collider, float border)
        {
            var rect = collider.GetScreenRect();
            // Setting xMin or xMax moves only that edge; for example, a border of 10 on a
            // 1920-pixel screen keeps x within 10 to 1910.
            rect.xMin = Mathf.Clamp(rect.xMin, border, Screen.width - border);
            rect.xMax = Mathf.Clamp(rect.xMax, border, Screen.width - border);
            // The bottom margin is three borders, so a border of 10 on a 1080-pixel screen keeps y
            // within 30 to 1070.
            rect.yMin = Mathf.Clamp(rect.yMin, (border * 3), Screen.height - border);
            rect.yMax = Mathf.Clamp(rect.yMax, (border * 3), Screen.height - border);
            return rect;
        }
    }
}
