/*
 * Turns a ';'-separated list of variable expressions into Set operations on game logic variables,
 * then commits them when the action runs. The list comes from the JSON variables string at load.
 * When that string is empty, it comes instead from a level string named by customVar, which
 * setCustomVariables reads and parses; until then no operations exist and process commits nothing.
 * Each parsed expression also adds one CalcVarBase to myVariables, exposed through getVariables.
 */
namespace ni.game.logic.actions
{
	using Alignments;
	using App.Editor.Events;
	using App.Jobs;
	using ni.utils;
	using System.Collections.Generic;
	using ni.game.based;
	using ni.game.logic.features;
	using ni.serialization;
	using ni.utils.calc;
	using ni.utils.math;
	using ni.utils.str;
	
	public class ChangeVariablesAction : ActionBase
	{
		/// <summary>
		/// Fixed names for the rule added for '$' operands and for each expression's result
		/// variable.
		/// </summary>
		private static readonly Str strRule = Str.create("rule");
		private static readonly Str strResult = Str.create("result");
		
		/// <summary>
		/// Gets one entry per parsed expression, in order; setCustomVariables clears and rebuilds
		/// it.
		/// </summary>
		public List<CalcVarBase> myVariables = new List<CalcVarBase>();
		
		private string myVariablesString;
		private Str myCustomVar;
		
		private ActionList<CalcVarOperation> myExpressions = new ActionList<CalcVarOperation>(8);
		
		public ChangeVariablesAction()
		{
		}

		public override ActionBase createInstance()
		{
			return new ChangeVariablesAction();
		}
		
		/// <summary>
		/// Factory signature shared by the create...Operation methods, so process can build the
		/// expression for any operator.
		/// </summary>
		private delegate ICalcVarExpression OPDelegate(CalcVarBase varyResult, VariableExpression left, VariableExpression right);
		
		/// <summary>
		/// Splits one expression on op and uses only its first two parts: the target variable name
		/// and the operand. For gold+5, the operand is a literal 5 named gold, and a Set on the
		/// game variable gold gets an add expression of gold and 5. For gold+$bonus, the operand is
		/// the game variable bonus, and a rule keeps a float variable named gold set from bonus's
		/// current value.
		/// </summary>
		private void process(string expression, char op, OPDelegate opDelegate)
		{
			CalcVarBase varOprand;
			CalcVarBase varyRule;
			
			var _logicManager = GameContext.GameLogic;
			
			var expressionSplited = expression.Split(op);
			if(expressionSplited[1].StartsWith("$"))
			{
				varOprand = GameContext.GameLogic.getVariable(Str.create(expressionSplited[1].Substring(1)));
				varyRule = new CalcVarFloat(Str.create(expressionSplited[0]), TypeConvert.asFloat(varOprand.getValue()), 0f, string.Empty);
				CalcRule rule = _logicManager.addRule(strRule, new CalcVarBase[] { varOprand }, varyRule);
				rule.delegateCalcFunction = delegate()
				{
					return TypeConvert.asFloat(varOprand.getValue());
				};
			}
			else
			{
				varOprand = CalcVarBase.createFromStringValue(Str.create(expressionSplited[0]), expressionSplited[1]);
				// For '-', the stored variable holds the negated literal. So hp-3 adds a variable
				// with value -3 to myVariables, while the operand stays 3.
				if (op == '-')
				{
					varyRule = CalcVarBase.createFromStringValue(Str.create(expressionSplited[0]), op + expressionSplited[1]);
				}
				else
				{
					varyRule = varOprand;
				}
			}
			
			CalcVarBase varResult = CalcVarBase.createFromStringValue(strResult, "0");
			var expressionObject = opDelegate(varResult, 
			                                  new VariableExpression(_logicManager.getVariable(Str.create(expressionSplited[0]))), 
			                                  new VariableExpression(varOprand));
			
			this.myExpressions.Add(new CalcVarOperation.Set(_logicManager.getVariable(Str.create(expressionSplited[0])), expressionObject));
			this.myVariables.Add(varyRule);
		}
		
		private ICalcVarExpression createAddOperation(CalcVarBase varResult, VariableExpression left, VariableExpression right)
		{
			return new AddExpression(varResult, left, right);
		}
		
		private ICalcVarExpression createMinusOperation(CalcVarBase varyResult, VariableExpression left, VariableExpression right)
		{
			return new MinusExpression(varyResult, left, right);
		}
		
		private ICalcVarExpression createMulOperation(CalcVarBase varyResult, VariableExpression left, VariableExpression right)
		{
			return new MulExpression(varyResult, left, right);
		}
		
		private ICalcVarExpression createAssignmentOperation(CalcVarBase varyResult, VariableExpression left, VariableExpression right)
		{
			// Assignment ignores the left operand and uses only the right one.
			return new AssignmentExpression(varyResult, right);
		}
		
		private void processOperation(string expression)
		{
			// Operators are tested in the order + = * -, and only the first match is used, so a
			// negative literal after = or * stays the operand. An expression with none of them,
			// such as an empty piece after a trailing ';', is ignored.
			if (expression.Contains("+"))
			{
				this.process(expression, '+', this.createAddOperation);
			}
			else if (expression.Contains("="))
			{
				this.process(expression, '=', this.createAssignmentOperation);
			}
			else if (expression.Contains("*"))
			{
				this.process(expression, '*', this.createMulOperation);
			}
			else if (expression.Contains("-"))
			{
				this.process(expression, '-', this.createMinusOperation);
			}
		}
		
		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);
			
			this.myVariablesString = json.getString("variables", string.Empty);
			
			if (!string.IsNullOrEmpty(this.myVariablesString))
			{
				this.splitAndProcess(this.myVariablesString);
			}
			else
			{
				this.myCustomVar = json.getStr("customVar", Str.Empty);
			}
		}
		
		public override void process(FeatureBase feature, Entity entity, Callback complete)
		{
			base.process(feature, entity, complete);
			
			if(this.checkAllConditions(entity))
			{
				// Operations commit in the order their expressions appeared in the string.
				for(int i = 0; i < this.myExpressions.GetCount(); i++)
				{
					this.myExpressions.GetAt(i).commit();
				}
			}
			complete();
		}
		
		private void splitAndProcess(string variablesString)
		{
			string[] variables = variablesString.Split(new char[] { ';' });
			foreach (string expression in variables)
			{
				this.processOperation(expression);
			}
		}
		
		public List<CalcVarBase> getVariables()
		{
			return this.myVariables;
		}
		
		public bool hasCustomVariable()
		{
			return !Str.isNullOrEmpty(this.myCustomVar);
		}
		
		/// <summary>
		/// Discards earlier operations and variables before parsing, so calling it again replaces
		/// rather than appends. Does nothing when no customVar was loaded.
		/// </summary>
		public void setCustomVariables(LevelObject lo)
		{
			if (!Str.isNullOrEmpty(this.myCustomVar))
			{
				this.myExpressions.Clear();
				this.myVariables.Clear();
				
				this.myVariablesString = lo.getLevelString(this.myCustomVar).ToString();
				
				if (!string.IsNullOrEmpty(this.myVariablesString))
				{
					this.splitAndProcess(this.myVariablesString);
				}
			}
		}
	}
}
