/*
 * Pushes one alpha value to a set of background CanvasGroups every frame, in edit mode as well,
 * and exposes a lock flag that a static override can clear for all instances.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class MenuAnimatorLock : MonoBehaviour
{
    public bool _isLocked;
    public CanvasGroup[] _backgroundItems;
    [Range(0f, 1f)]public float _backgroundAlpha = 1f;


    public static bool lockOverride
    {
        get;
        set;
    }
    public bool isLocked
    {
        get
        {
            // When lockOverride is set, every instance reports unlocked.
            return (lockOverride) ? false : _isLocked;
        }
    }


    private void Update()
    {
        for (int i = 0; i < _backgroundItems.Length; i++)
        {
            _backgroundItems[i].alpha = _backgroundAlpha;
        }
    }
}
