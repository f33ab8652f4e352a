/*
 * A generic dialog that asks a question and runs a caller-supplied callback for the answer. A
 * SetUp object supplies the texts, the callbacks and whether the close button shows. show uses
 * both buttons, while showOnlySelectAnswer shows one button and gives both callbacks the same
 * action. A button press records mSelection and hides the panel; onDidHide then runs the matching
 * callback, so callbacks fire only after the hide starts. OnEnable resets the selection, so
 * closing by other means runs no callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Utilities.Common;

namespace IdleDefense
{
    public class QuestionPopup : BasePanel
    {
        public Action onPressedYes;
        public Action onPressedNo;

        [SerializeField] private Text mTxtYes;
        [SerializeField] private Text mTxtNo;
        [SerializeField] private Button mBtnYes;
        [SerializeField] private Button mBtnNo;
        [SerializeField] private Text mTxtTitle;
        [SerializeField] private Text mTxtQuestion;
        /// <summary>
        /// Holds the answer between the button press and onDidHide; None means no callback runs.
        /// </summary>
        private Selection mSelection;

        private void Start()
        {
            mBtnYes.onClick.AddListener(BtnYest_Pressed);
            mBtnNo.onClick.AddListener(BtnNo_Pressed);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            mSelection = Selection.None;
        }

        protected void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape counts as "No" only when this popup is the last sibling, so only the
                // frontmost panel responds.
                if (transform.GetSiblingIndex() == (transform.parent.childCount - 1))
                {
                    BtnNo_Pressed();
                }
            }
        }

        /// <summary>
        /// A width or height of 0 or less keeps the current size; each positive value replaces only
        /// that dimension.
        /// </summary>
        public void show(SetUp pSetUp, float pWidth = 0, float pHeight = 0)
        {
            mBtnYes.SetActive(true);
            mBtnNo.SetActive(true);
            onPressedYes = pSetUp.onYes;
            onPressedNo = pSetUp.onNo;

            mTxtYes.text = pSetUp.yesAnswer;
            mTxtNo.text = pSetUp.noAnswer;
            mTxtQuestion.text = pSetUp.question;
            mTxtTitle.text = pSetUp.title;

            mBtnClose.SetActive(pSetUp.showCloseButton);

            if (pWidth > 0 || pHeight > 0)
            {
                var rectTrs = mMainHub.GetComponent<RectTransform>();
                if (pWidth > 0)
                {
                    rectTrs.sizeDelta = new Vector2(pWidth, rectTrs.sizeDelta.y);
                }
                if (pHeight > 0)
                {
                    rectTrs.sizeDelta = new Vector2(rectTrs.sizeDelta.x, pHeight);
                }
            }
        }

        public void showOnlySelectAnswer(SetUp pSetUp, bool showGreenOrRed, float pWidth = 0, float pHeight = 0)
        {
            // true shows only the Yes button, false shows only the No button.
            if (showGreenOrRed)
            {
                mBtnYes.SetActive(true);
                mBtnNo.SetActive(false);
            }
            else
            {
                mBtnYes.SetActive(false);
                mBtnNo.SetActive(true);
            }

            // onYes wins when it is set, otherwise onNo is used; the label is yesAnswer unless it
            // is null or empty. Both buttons get the same text and action, so the one that is
            // visible behaves the same either way.
            var action = pSetUp.onYes ?? pSetUp.onNo;
            var answer = !string.IsNullOrEmpty(pSetUp.yesAnswer) ? pSetUp.yesAnswer : pSetUp.noAnswer;
            onPressedYes = action;
            onPressedNo = action;

            mTxtYes.text = answer;
            mTxtNo.text = answer;
            mTxtQuestion.text = pSetUp.question;
            mTxtTitle.text = pSetUp.title;

            mBtnClose.SetActive(pSetUp.showCloseButton);

            if (pWidth > 0 || pHeight > 0)
            {
                var rectTrs = mMainHub.GetComponent<RectTransform>();
                if (pWidth > 0)
                {
                    rectTrs.sizeDelta = new Vector2(pWidth, rectTrs.sizeDelta.y);
                }
                if (pHeight > 0)
                {
                    rectTrs.sizeDelta = new Vector2(rectTrs.sizeDelta.x, pHeight);
                }
            }
        }

        private void BtnNo_Pressed()
        {
            mSelection = Selection.No;
            hidePanel();
        }

        private void BtnYest_Pressed()
        {
            mSelection = Selection.Yes;
            hidePanel();
        }

        /// <summary>
        /// Callbacks run before base.onDidHide. With Selection.None, as after the close button,
        /// neither callback runs.
        /// </summary>
        protected override void onDidHide()
        {
            if (mSelection == Selection.No)
            {
                if (onPressedNo != null)
                {
                    onPressedNo();
                }
            }
            else if (mSelection == Selection.Yes)
            {
                if (onPressedYes != null)
                {
                    onPressedYes();
                }
            }
            base.onDidHide();
        }

        /// <summary>
        /// Plain option bag passed to show or showOnlySelectAnswer; unset callbacks are null and
        /// skipped.
        /// </summary>
        public class SetUp
        {
            public string title;
            public string question;
            public Action onYes;
            public Action onNo;
            public string yesAnswer;
            public string noAnswer;
            public bool showCloseButton;
        }

        public enum Selection
        {
            None,
            Yes,
            No,
        }
    }
}
