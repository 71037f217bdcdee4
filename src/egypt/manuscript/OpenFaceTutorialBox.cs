/*
 * Tutorial-box manuscript expression under the name "faceTutorialBox" whose only change from
 * OpenTutorialBox is creating a FaceTutorialBox as the message box.
 */
using egypt.ui;
using ni.game.based;
using ni.manuscript.expressions;
using ni.manuscript.expressions.functions;




namespace egypt.manuscript
{
    public class OpenFaceTutorialBox : OpenTutorialBox
    {
        public OpenFaceTutorialBox()
            : base("faceTutorialBox")
        {
        }

        public override IManuscriptExpression create()
        {
            return new OpenFaceTutorialBox();
        }

        protected override void createMessageBox()
        {
            myMessageBox = BaseObject.createObject<FaceTutorialBox>(null, true);
        }
    }
}
