// Stand-in for cakeslice.OutlineEffect (the camera effect that draws outlines): keeps the registered outlines and line colour; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace cakeslice
{
    public class OutlineEffect : MonoBehaviour
    {
        // cakeslice.Outline is the game's own class (src/cakeslice), which this assembly cannot
        // name, so outlines are kept as the MonoBehaviours they are.
        private readonly List<MonoBehaviour> outlines = new List<MonoBehaviour>();

        public Color lineColor0 = Color.red;

        public void AddOutline(MonoBehaviour outline)
        {
            if (!outlines.Contains(outline))
            {
                outlines.Add(outline);
            }
        }

        public void RemoveOutline(MonoBehaviour outline)
        {
            outlines.Remove(outline);
        }

        // The real one pushes the colours into its materials; there are none here.
        public void UpdateMaterialsPublicProperties()
        {
        }
    }
}
