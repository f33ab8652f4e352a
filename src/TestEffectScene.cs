/*
 * Points the background at the follow camera. It sizes the camera so the visible width is 19.2
 * world units whatever the aspect: at 1920x1080 the ratio is 1.78 and orthographicSize is 5.4.
 */
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class TestEffectScene : MonoBehaviour 
    {
        public Camera followCamera;
        public BackgroundController backgroundCtr;

	    void Start () 
	    {
            backgroundCtr.setFollowCamera(followCamera);
            float w = Screen.width;
            float h = Screen.height;
            float ratio = (float)w / h;
            followCamera.orthographicSize = 19.2f / (2 * ratio);
        }

	    void Update () 
	    {
	    }
    }
}
