/*
 * Manuscript function "openGodBox" opens a QuestionScrollWindow from a fixed window path. It gives
 * the window a message text key and a list of integer calc variables, then registers it with the
 * level main UI window through addGodBox. The calc variables are parsed once from the "profit"
 * string in unSerialize. serialize writes back only the raw "text" and "profit" strings.
 */
using System.Collections.Generic;
using App.Jobs;
using egypt;
using egypt.ui;
using ni.game.logic.features;
using egypt.logic.features;
using ni.game.based;
using ni.manuscript;
using ni.manuscript.expressions;
using ni.manuscript.expressions.functions;
using ni.ui;
using ni.serialization;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;




namespace App.DebugTools
{
    public class OpenGodBoxExpression : BinaryFunctionExpression
    {
        /// <summary>
        /// Resource path of the window opened on each execute.
        /// </summary>
        private static readonly Str str_windowPath = Str.create("Data/Windows/GodBoxQuestion");

		private string myTextKey;
        private string myProfit;
        /// <summary>
        /// Built from myProfit in unSerialize. clone copies this list into a new one.
        /// </summary>
        private List<CalcVarBase> myProfitCalcs = new List<CalcVarBase>();

        public OpenGodBoxExpression()
            : base("openGodBox")
        {
        }

        public override IManuscriptExpression create()
        {
            return new OpenGodBoxExpression();
        }

        public override IManuscriptExpression clone()
        {
            OpenGodBoxExpression expression = (OpenGodBoxExpression)base.clone();
            expression.myTextKey = myTextKey;
            expression.myProfit = myProfit;
            expression.myProfitCalcs = new List<CalcVarBase>(myProfitCalcs);
            return expression;
        }

        public override void serialize(JsonSerializer json)
        {
            base.serialize(json);
            json.add("text", myTextKey);
            json.add("profit", myProfit);
        }

        public override void unSerialize(JsonSerializer json)
        {
            myTextKey = json.getString("text", string.Empty);
            myProfit = json.getString("profit", string.Empty);

            if (!string.IsNullOrEmpty(myProfit))
            {
                // Format is "name=value" pairs separated by ';'. An entry without '=' is skipped.
                string[] profitActions = myProfit.Split(';');
                foreach (var profitAction in profitActions)
                {
                    string[] profitActionDescription = profitAction.Split('=');
                    if (profitActionDescription.Length < 2)
                        continue;
                    // Name and value are the parts before and after the first '='. For example,
                    // "gold=5;gems=2=9" yields gold 5 and gems 2, and the trailing part is
                    // ignored. Values go through NIMathUtils.ParseToInt.
                    myProfitCalcs.Add(new CalcVarInt(Str.create(profitActionDescription[0]), NIMathUtils.ParseToInt(profitActionDescription[1]), 0, string.Empty));
                }
            }

            base.unSerialize(json);
        }

        public override bool execute(Manuscript script, float deltaTime)
        {
            // Without a level main UI window nothing opens, but execute still returns true.
            if (EgyptBootManager.myLevelMainUIWindow != null)
            {
                var newWindow = GameContext.Windows.openWindow<QuestionScrollWindow>(str_windowPath, WindowType.Form);
                // Calc vars and text are set on the window right after it opens and before it is
                // handed over as a god box.
                newWindow.SetCalcVars(myProfitCalcs);
                newWindow.MessageText = myTextKey;
                EgyptBootManager.myLevelMainUIWindow.addGodBox(newWindow);

            }

            return true;
        }
    }
}
