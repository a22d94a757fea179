/*
 * Snapshots a GameWindow's widget depths and its panel's transform and alpha as they stand when
 * Read is called.
 */
using UnityEngine;
using TelnoFen.Infrastructure;

namespace TelnoFen.MagicCraft {
    /** \addtogroup GUI
    * @{
    */
    /// <summary>
    /// Сохраняет изначальные параметры окна
    /// </summary>
    public class GameWindowMemento {
        public int[] initialDepths;
        public Vector3 position;
        public Vector3 scale;
        public float alpha;

        /// <summary>
        /// Reuses initialDepths when the widget count is unchanged and reallocates it otherwise,
        /// then records each widget's depth by index.
        /// </summary>
        public void Read(GameWindow source) {
            if (initialDepths == null ||
                initialDepths.Length != source.widgets.Length)
                initialDepths = new int[source.widgets.Length];

            for (int i = 0; i < source.widgets.Length; ++i)
                initialDepths[i] = source.widgets[i].depth;

            position = source.hierarchy.panel.transform.localPosition;
            scale = source.hierarchy.panel.transform.localScale;
            alpha = source.hierarchy.panel.alpha;
        }
    }
}
 
/** @}*/
