/*
 * A mixing-station bottle: its four navigation neighbours, the Ingredient recorded when picked,
 * and the offset the camera aims at.
 */
using UnityEngine;

namespace AM.Interactives
{
    public class MixingIngredient : MonoBehaviour
    {
        public MixingIngredient _upIngredient;
        public MixingIngredient _downIngredient;
        public MixingIngredient _leftIngredient;
        public MixingIngredient _rightIngredient;

        public Interactive_Drinkmixing.Ingredient _selection;

        public Vector3 _lookOffset;
    }
}
