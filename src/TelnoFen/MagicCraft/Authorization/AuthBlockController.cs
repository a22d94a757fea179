/*
 * Holds one block's kind, its scene objects and its label, alongside a static per-kind value store
 * shared by every instance. Setters overwrite a kind's value, getters cast it back, and Clear
 * empties all kinds at once.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TelnoFen.MagicCraft.Authorization {
    /// <summary>
    /// 同種類のAuthBlockTypeの間でフィールド値を共有できないので、このクラスを介して値を受け渡しする。
    /// </summary>
    public class AuthBlockController {
        public AuthBlockController (AuthBlockType type) {
            this.type = type;
        }
        public AuthBlockType type;
        public GameObject instance;
        public GameObject inputObject;
        internal string labelText;

        /// <summary>
        /// Static, so one entry per kind is seen by every block, and the last write wins.
        /// </summary>
        private static Dictionary<AuthBlockType, object> values = new Dictionary<AuthBlockType, object> ();

        public static void Clear () {
            values.Clear ();
        }

        public static void SetValue (AuthBlockType type, bool value) {
            values [type] = value;
        }

        public static void SetValue (AuthBlockType type, string value) {
            values [type] = value;
        }

        public static bool GetBoolValue (AuthBlockType type) {
            // Read with the getter matching the SetValue overload used for this kind. A kind that
            // was never set yields false.
            return values.ContainsKey (type) ? (bool)values [type] : false;
        }

        public static string GetStringValue (AuthBlockType type) {
            // A kind that was never set yields string.Empty.
            return values.ContainsKey (type) ? (string)values [type] : string.Empty;
        }
    }
}
