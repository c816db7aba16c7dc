using UnityEngine;

namespace AM.UI
{
    /// <summary>
    /// The four direction arrows of the mixing station, the boiler dials and the map. ShowArrows
    /// shows the possible moves; a move (Up, Down, Left, Right) leaves only its own arrow lit until
    /// the next ShowArrows.
    /// </summary>
    public class MixingArrows : MonoBehaviour
    {
        static MixingArrows instance;

        public GameObject _holder;
        public GameObject _up;
        public GameObject _down;
        public GameObject _left;
        public GameObject _right;

        void Awake()
        {
            instance = this;
        }

        public static void ShowArrows(bool up, bool down, bool left, bool right)
        {
            if (instance != null)
                instance.Set(up, down, left, right);
        }

        public static void HideArrows()
        {
            if (instance != null)
                instance.Set(false, false, false, false);
        }

        public static void Up()
        {
            if (instance != null)
                instance.Set(true, false, false, false);
        }

        public static void Down()
        {
            if (instance != null)
                instance.Set(false, true, false, false);
        }

        public static void Left()
        {
            if (instance != null)
                instance.Set(false, false, true, false);
        }

        public static void Right()
        {
            if (instance != null)
                instance.Set(false, false, false, true);
        }

        /// <summary>
        /// Mixing is over: the arrows go off altogether until the next ShowArrows.
        /// </summary>
        public static void Disable()
        {
            if (instance != null)
            {
                instance.Set(false, false, false, false);
                instance._holder.SetActive(false);
            }
        }

        void Set(bool up, bool down, bool left, bool right)
        {
            if (up || down || left || right)
                _holder.SetActive(true);

            _up.SetActive(up);
            _down.SetActive(down);
            _left.SetActive(left);
            _right.SetActive(right);
        }
    }
}
