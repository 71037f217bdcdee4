/*
 * Manuscript function "freeSelectedEntity" tells the level's main panel to free its target entity.
 * It does nothing when no level main UI window exists, and it returns true in both cases.
 */
using ni.game.based;
using ni.manuscript;
using ni.manuscript.expressions;
using ni.manuscript.expressions.functions;




namespace egypt.manuscript
{
    public class FreeSelectedEntity : BinaryFunctionExpression
    {
        public FreeSelectedEntity()
            : base("freeSelectedEntity")
        {
        }

        public override IManuscriptExpression create()
        {
            return new FreeSelectedEntity();
        }

        public override bool execute(Manuscript script, float deltaTime)
        {
            if (EgyptBootManager.myLevelMainUIWindow != null)
            {
                EgyptBootManager.myLevelMainUIWindow.myLevelMainPanel.freeTargetEntity();
            }

            return true;
        }
    }
}
