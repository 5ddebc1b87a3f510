/*
 * Per-frame work beside the menu: polls the global speed hotkey and draws the toast that features
 * and patches show through ShowToast, until its time runs out.
 */
using CloverPitAllInOne.Config;
using CloverPitAllInOne.UI;
using UnityEngine;

namespace CloverPitAllInOne.Features
{
    public class RuntimeController : MonoBehaviour
    {
        private static string _toastMessage = "";
        private static float _toastExpireTime = -1f;
        private GUIStyle _toastStyle;

        /// <summary>A newer toast replaces the one on screen. Unscaled time keeps it independent of game speed.</summary>
        public static void ShowToast(string message, float seconds)
        {
            _toastMessage = message ?? "";
            _toastExpireTime = Time.unscaledTime + seconds;
        }

        /// <summary>The hotkey is ignored while the menu waits for a key to bind, so that key only rebinds.</summary>
        private void Update()
        {
            if (ModConfig.GlobalSpeedKey != null && !ModMenuUI.IsRebindingAnyKey && ModConfig.GlobalSpeedKey.Value.IsDown())
            {
                FunAndCapHelper.CycleGlobalSpeed();
            }
        }

        private void OnGUI()
        {
            if (string.IsNullOrEmpty(_toastMessage) || Time.unscaledTime >= _toastExpireTime)
            {
                return;
            }

            if (_toastStyle == null)
            {
                _toastStyle = new GUIStyle(GUI.skin.box) { fontSize = 16, fontStyle = FontStyle.Bold, alignment = TextAnchor.MiddleCenter, wordWrap = true };
                _toastStyle.normal.textColor = Color.white;
            }

            // Drawn above the menu, centred near the top of the screen.
            int oldDepth = GUI.depth;
            GUI.depth = -2000;
            float width = Mathf.Min(620f, Screen.width - 40f);
            GUI.Label(new Rect((Screen.width - width) * 0.5f, 24f, width, 44f), _toastMessage, _toastStyle);
            GUI.depth = oldDepth;
        }
    }
}
