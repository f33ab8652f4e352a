/*
 * On Awake, fits the orthographic camera and every listed CanvasScaler to the screen's aspect
 * ratio, compared against a 1920 by 1080 design at 100 pixels per world unit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class GameResolutionManager : MonoBehaviour
    {
        public Camera gameCamera;
        public List<CanvasScaler> canvasList;

        private void Awake()
        {
            float screenWidth = Screen.width;
            float screenHeight = Screen.height;

            float ratio = screenWidth * 1.0f / screenHeight;

            float designWidth = 1920 * 1.0f;
            float designHeight = 1080 * 1.0f;

            float designRatio = designWidth / designHeight; //1.77

            float match = 0.0f;

            if(ratio <= designRatio)
            {
                // Screens narrower than or equal to 16:9 keep the full design width visible. A 4:3
                // screen gives 19.2 / (2 × 1.333) = 7.2, and exactly 16:9 gives the same 5.4 as
                // the other branch.
                gameCamera.orthographicSize = designWidth * 0.01f / (2 * ratio);
            }
            else
            {
                // Wider screens fix the half-height at 5.4 units and set the canvases to weigh
                // width and height equally.
                gameCamera.orthographicSize = designHeight / 2 * 0.01f;
                match = 0.5f;
            }

            foreach(var canvas in canvasList)
            {
                canvas.matchWidthOrHeight = match;
            }

        }

    }
}
