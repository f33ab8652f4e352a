/*
 * Fills the sibling Text component with the localized string for localizationId, on Start or
 * whenever updateText is called again. If the id is below zero or there is no Text, the label is
 * left untouched.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense {
    public class LanguageLabel : MonoBehaviour {
        public int localizationId = -1;

        // Use this for initialization
        void Start() {
            updateText();
        }

        public void updateText() {
            Text textObj = GetComponent<Text>();
            if(textObj != null && localizationId >= 0) {
                string textTranslation = string.Empty;
				// A failed lookup is logged both to the Unity console and to FabricManager, and
				// the label is then set to an empty string.
				try {
					textTranslation = Lang.get(localizationId);
				} catch(System.Exception ex) {
					Debug.LogError(ex.ToString());
					FabricManager.LogError("My Custom Exception", "LanguageLable:updateText",  ex.StackTrace);
				}
				textObj.text = textTranslation;
            }
        }

    }
}
