/*
 * Window holding left and right border meshes; fitToWidth pins them to the camera's horizontal
 * edges.
 */
namespace egypt.ui {
    using Effects;
    using ni.ui;
    using ni.game.based;
    using ni.events;
    using ni.camera;
    using ni.game.logic;
    using UnityEngine;
    using ni.utils.math;
    using ni.animation;
    using ni.utils.str;

    public class LevelBorder : UIWindowBase {
        private MeshAnimatorObject myBorderLeft;
        private MeshAnimatorObject myBorderRight;

        public LevelBorder()
            : base() {
        }

        protected override void onCreated() {
            this.myBorderLeft = this.getChildByName<MeshAnimatorObject>("BorderLeft");
            this.myBorderRight = this.getChildByName<MeshAnimatorObject>("BorderRight");
        }

        public void fitToWidth() {
            Vector3 localPosition = this.myBorderLeft.transform.localPosition;
            // Placing the center at the camera minimum plus half the current frame's width puts
            // the mesh's outer edge on the view edge; only X changes, and Y and Z are kept. The
            // right border mirrors this from the camera maximum.
            this.myBorderLeft.transform.localPosition = PositionUtils.WithX(localPosition, CameraUtils.getMinX() + this.myBorderLeft.myMeshAnimator.calculateFrameAABB().size.x / 2);
            localPosition = this.myBorderRight.transform.localPosition;
            this.myBorderRight.transform.localPosition = PositionUtils.WithX(localPosition, CameraUtils.getMaxX() - this.myBorderRight.myMeshAnimator.calculateFrameAABB().size.x / 2);
        }
    }
}
