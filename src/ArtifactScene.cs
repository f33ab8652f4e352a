/*
 * A large popup that adds gem and rune counters to its header and hosts the artifact view. It
 * passes the refresh call through and exposes view parts such as the prestige and reset buttons,
 * the first card and the info board.
 */
namespace IdleDefense
{
    using UnityEngine;
    using UnityEngine.UI;
    using ralderix;

    public class ArtifactScene : BigPopUpScene
    {
        public ArtifactView artifactView;

        protected override Transform createContentView(Transform pContentHub, PopUpHeader pPopUpHeader)
        {
            pPopUpHeader.addGemHub();
            pPopUpHeader.addRuneHub();

            // The field is overwritten with the returned instance, so later accessors use the
            // instantiated view rather than the original reference.
            artifactView = UIHelper.instantiate(artifactView, pContentHub);
            artifactView.create(this);
            
            return artifactView.transform;
        }

        public void refresh()
        {
            artifactView.refresh();
        }

        public Button getPrestigeButton()
        {
            return artifactView.buttonReset;
        }

        public Transform getResetDetailPanel()
        {
            return artifactView.getResetDetailPanel().transform;
        }

        public Button getResetButton()
        {
            return artifactView.getResetDetailPanel().getResetButton();
        }

        internal ArtifactCard getFirstArtifactCard()
        {
            return artifactView.getFistArtifactCard();
        }

        internal ArtifactInfoBoard getArtifactInfoBoard()
        {
            return artifactView.artifactInfoBoard;
        }
    }
}
