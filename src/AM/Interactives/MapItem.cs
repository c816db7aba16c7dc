/*
 * A node in the map's navigation graph: a display name, a camera pose and four neighbour links,
 * any of which may be null.
 */
using UnityEngine;

namespace AM.Interactives
{
    public class MapItem : MonoBehaviour
    {
        public string _name;
        public Transform _cameraTarget;
        [Space] public MapItem _up;
        public MapItem _down;
        public MapItem _left;
        public MapItem _right;
    }


}
