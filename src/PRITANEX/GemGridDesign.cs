using UnityEngine;

namespace PRITANEX
{
    /// <summary>
    /// A fixed board, loaded from Resources under the name GemGridDesign for the tutorial. Cells are
    /// listed row by row from the top left; each holds a gem type id.
    /// </summary>
    public class GemGridDesign : ScriptableObject
    {
        public int width;
        public int height;
        public string[] gemTypeIds;

        /// <summary>
        /// Cells (y * width + x) whose gems carry a mystery box.
        /// </summary>
        public int[] mysteryBoxCells;

        public string GetGemTypeId(int x, int y)
        {
            return gemTypeIds[y * width + x];
        }
    }
}
