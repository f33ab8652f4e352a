/*
 * Keeps four UI images framing a rectangular hole. Each LateUpdate reads the hole's position and
 * size, then resizes the top, bottom, left and right pieces to cover the rest of the canvas. The
 * canvas size is read only once, in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;

namespace IdleDefense
{
    public class FocusFX : MonoBehaviour
    {
        public Canvas canvas;
        public Image top;
        public Image bot;
        public Image left;
        public Image right;
        public Image hole;
        private RectTransform mTopRt;
        private RectTransform mBotRt;
        private RectTransform mLeftRt;
        private RectTransform mRightRt;
        internal RectTransform holeRt;
        private Vector2 mCanvasSize;

        void Start()
        {
            mTopRt = top.GetComponent<RectTransform>();
            mBotRt = bot.GetComponent<RectTransform>();
            mLeftRt = left.GetComponent<RectTransform>();
            mRightRt = right.GetComponent<RectTransform>();
            holeRt = hole.GetComponent<RectTransform>();
            var rt = canvas.GetComponent<RectTransform>();
            mCanvasSize = rt.sizeDelta;
        }

        void LateUpdate()
        {
            updateLayout();
        }

        private void updateLayout() {
            var holeAP = holeRt.anchoredPosition;
            var holeSize = holeRt.sizeDelta;
            var holeHalfSize = holeSize * 0.5f;
            // Treats the hole's anchoredPosition as an offset from the canvas centre. x is the gap
            // from the canvas left edge to the hole, and y is the gap from the canvas bottom to
            // the hole. A 1080x1920 canvas with a 200x200 hole at (0,0) gives (440, 860).
            var topLeftPixelPos = new Vector2(mCanvasSize.x * 0.5f + (holeAP.x - holeHalfSize.x), mCanvasSize.y * 0.5f + (holeAP.y - holeHalfSize.y));
            // Holds minus the gaps to the canvas right and top edges; the same example gives
            // (-440, -860).
            var botRightPixelPos = new Vector2(-mCanvasSize.x * 0.5f + (holeAP.x + holeHalfSize.x), -mCanvasSize.y * 0.5f + (holeAP.y + holeHalfSize.y));

            //Top
            mTopRt.offsetMin = new Vector2(0, botRightPixelPos.y);
            mTopRt.offsetMax = new Vector2(0, 0);
            //Bot
            mBotRt.offsetMin = new Vector2(0, 0);
            mBotRt.offsetMax = new Vector2(0, topLeftPixelPos.y);
            //Left
            mLeftRt.anchoredPosition = new Vector2(topLeftPixelPos.x * 0.5f, holeAP.y);
            mLeftRt.sizeDelta = new Vector2(topLeftPixelPos.x, holeSize.y);
            
            //Right
            mRightRt.anchoredPosition = new Vector2(botRightPixelPos.x * 0.5f, holeAP.y);
            mRightRt.sizeDelta = new Vector2(-botRightPixelPos.x, holeSize.y);
        }
    }
}
