/*
 * Exercises the timer task, a looping Spine animation, a tweened rock, a star viewer and per-frame
 * iteration over a large list. Clicking the start button starts or extends a countdown and starts
 * the other effects. Update shows the remaining time and several clock readings.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class TestTimerTask : MonoBehaviour 
    {
        public Text bootTimeText;
        public Text countDownText;
        public Button startButton;
        public SkeletonAnimation skeletonAnimation;
        public Transform rock; 
        public StarViewer starView;

        private TimerTask mTimerTask;
        private List<TestObject> mNumbers;
        private int mStar;

	    void Start () 
	    {
            RGame.newInstance();

            startButton.onClick.AddListener(startCoolDown);
            // The timer stays idle until startCoolDown starts it; the finish listener writes done
            // when it runs out.
            mTimerTask = new TimerTask(0, RGame.getInstance().getTimerTaskManager()); 
            mTimerTask.setTaskFinishListener((task, remainSeconds) => {
                countDownText.text = "done";
            });

            int a = 11;
            int b = 22;
            int c = 33;

            // string.Format ignores unused arguments, so these three lines log bla 11, bla 22 and
            // bla 33.
            Debug.Log(string.Format("bla {0}", a, b, c));
            Debug.Log(string.Format("bla {1}", a, b, c));
            Debug.Log(string.Format("bla {2}", a, b, c));

            mNumbers = new List<TestObject>();
            // One hundred thousand entries are walked every frame in Update and trimmed by
            // removeNumber.
            for(int i = 0; i < 100000; i++) {
                mNumbers.Add(new TestObject());
            }
        }

	    void Update () 
	    {
            if(mTimerTask != null && mTimerTask.isRunning()) {
                countDownText.text = string.Format("time: {0}", mTimerTask.getRemainSeconds());
            }

            int count = 0;
            for(int i = mNumbers.Count - 1; i >= 0; i--) {
                mNumbers[i].doSomething();
                count++;
            }
            TimeManager m = RGame.getInstance().getTimeManager();
            bootTimeText.text = "bootTime " + RNative.getMillisSinceBoot() + "\nbootTime "
                + m.getMillisSinceBoot() + "\nserver " + m.getCurrentServerSeconds() + "\ndt " + m.getNow() + "\ncount " + count;
        }

        private void startCoolDown() {

            if(mTimerTask.isRunning()) {
                mTimerTask.addTimeSeconds(5);
            } else {
                mTimerTask.start(10);
            }

            skeletonAnimation.AnimationState.SetAnimation(0, "attackRange", true);

            moveRock();
            StartCoroutine(removeNumber());

            // mStar is shown before it is incremented, so the sequence is 0 once, then 1 to 30
            // repeating: after 30 it becomes 31 and is reset to 1.
            StarViewer.showStar(ref starView, mStar, starView);
            mStar++;
            if(mStar > 30) {
                mStar = 1;
            }
        }

        private void moveRock() {
            rock.transform.position = new Vector3(-7, 0);

            rock.GetComponent<TrailRenderer>().enabled = true;
            // Moves up and then right, 0.1 s each, then restarts from (-7, 0). The trail is off
            // during the jump back.
            LeanTween.move(rock.gameObject, new Vector3(-7, 4), 0.1f).setOnComplete(() => {
                LeanTween.move(rock.gameObject, new Vector3(-2, 4), 0.1f).setOnComplete(() => {
                    rock.GetComponent<TrailRenderer>().enabled = false;
                    moveRock();
                });
            });
        }

        private IEnumerator removeNumber() {
            while (true) {
                yield return new WaitForSeconds(0.05f);
                if(mNumbers.Count <= 0) {
                    break;
                }
                // Random.Range with ints excludes the upper bound, so the index is always valid.
                // At one removal per 0.05 s, 100000 entries take about 5000 s.
                mNumbers.RemoveAt(Random.Range(0, mNumbers.Count));
            }
        }
    }

    class TestObject {
        public void doSomething() {

        }
    }
}
