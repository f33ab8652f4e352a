/*
 * Fills one reward entry with a description, a rounded and shortened quantity, and an icon.
 */
namespace IdleDefense
{
    using UnityEngine;
    using UnityEngine.UI;

    public class ArtifactReward : MonoBehaviour
    {
        public RectTransform selfTransform;
        public Text description;
        public Text rewardQuantity;
        public Image icon;

        public void setReward(string pInfo, float pQuantity, Sprite pIcon)
        {
            description.text = pInfo;
            rewardQuantity.text = LogicGeneral.formatUnit(pQuantity.ToString("#"), 3);
            icon.sprite = pIcon;
        }
    }
}
