/*
 * A craft recipe loaded from JSON, with a name, a type, a minimum level and a list of features.
 * The feature named "craft" supplies the cost and the product variables, taken from its
 * change-variables action. completeCraft first checks that every feature can act. Only then does
 * it spend and run each feature with null arguments, and fire CraftCompleteEvent. Three event
 * classes announce a recipe being opened, completed, or due for use.
 */
using System.Collections.Generic;
using App.Jobs;
using ni.game.logic.features;
using ni.serialization;
using ni.utils.calc;
using ni.utils.str;

namespace ni.game.logic.craft
{
    using actions;
    using events;

    public class CraftRecipe : ISerializable
    {
        #region Methods

        public Str getName()
        {
            return myName;
        }

        public Str getType()
        {
            return myType;
        }

        public int getMinLevel()
        {
            return myMinLevel;
        }

        /// <summary>
        /// A recipe the user has opened is available regardless of level. Otherwise minLevel 5 with
        /// accessLevel 4 gives false, while accessLevel 5 gives true.
        /// </summary>
        public bool isAvailable(int accessLevel)
        {
            return isOpenByUser() || getMinLevel() <= accessLevel;
        }

        public bool isOpenByUser()
        {
            return myIsOpenByUser;
        }

        public void setIsOpenByUser(bool isOpen)
        {
            myIsOpenByUser = isOpen;
        }

        /// <summary>
        /// Each call appends features to myFeatures. If several features are named craft, the last
        /// one's cost and product win.
        /// </summary>
        public void unSerialize(JsonSerializer jsonCraft)
        {
            myName = jsonCraft.getStr("recipe");
            myType = jsonCraft.getStr("type");
            myMinLevel = jsonCraft.getInt("minLevel", 0);
            JsonSerializer.Array jsonFeatureArray = jsonCraft.getArray("features");

            for (int i = 0; i < jsonFeatureArray.size(); i++)
            {
                JsonSerializer jsonFeature = jsonFeatureArray.getItem(i);
                FeatureBase feature = FeatureFabric.loadFromJson(jsonFeature);
                myFeatures.Add(feature);
                if (feature.getName() == str_craft)
                {
                    myCost = feature.getCost();
                    ChangeVariablesAction changeVariablesAction = feature.getActionByType(SystemStrings.str_changeVariables) as ChangeVariablesAction;
                    // The product list is the action's own variable list, not a copy.
                    myTargetResources = changeVariablesAction.myVariables;
                }
            }
        }

        public void serialize(JsonSerializer serializer)
        {
        }

        /// <summary>
        /// The all-or-nothing check runs before any feature spends, so a recipe with one unready
        /// feature spends nothing. The event fires only after every feature has run.
        /// </summary>
        public bool completeCraft()
        {
            if (canBeCompletedCraft())
            {
                for (int i = 0; i < myFeatures.Count; i++)
                {
                    FeatureBase feature = myFeatures[i];
                    feature.canDoActionsAndSpend();
                    feature.doActions(null, null);
                }
                GameContext.Events.fireEvent<CraftCompleteEvent>(new CraftCompleteEvent(this));
                return true;
            }
            return false;
        }

        /// <summary>
        /// A recipe with no features counts as completable.
        /// </summary>
        public bool canBeCompletedCraft()
        {
            for (int i = 0; i < myFeatures.Count; i++)
            {
                FeatureBase feature = myFeatures[i];
                if (!feature.canDoActions(null))
                {
                    return false;
                }
            }
            return true;
        }

	    /// <summary>
	    /// Returns the stored list itself, so changes made by callers show up in the recipe.
	    /// </summary>
	    public List<CalcVarBase> getCraftCost()
	    {
	        return myCost;
	    }

		public List<CalcVarBase> getCraftProduct()
		{
			return myTargetResources;
		}
		#endregion
		#region Members

		private Str myName;
        private Str myType;
        private int myMinLevel;
        private bool myIsOpenByUser;
        private readonly List<FeatureBase> myFeatures = new List<FeatureBase>();

        private List<CalcVarBase> myCost = new List<CalcVarBase>();
        List<CalcVarBase> myTargetResources = new List<CalcVarBase>();
        #endregion
        #region Statics

        private static readonly Str str_craft = Str.create(@"craft");
        #endregion
    }

    /// <summary>
    /// Carries the opened recipe's name as a plain string rather than the recipe object.
    /// </summary>
    public class CraftRecipeOpenEvent : AbstractEvent
    {
        #region Methods
        #region Constructors

        public CraftRecipeOpenEvent(string craftRecipeName)
        {
            myCraftRecipeName = craftRecipeName;
        }
        #endregion

        #endregion
        #region Members

        public string myCraftRecipeName;
        #endregion
    }

    public class CraftCompleteEvent : AbstractEvent
    {
        #region Methods
        #region Constructors

        public CraftCompleteEvent(CraftRecipe craftRecipe)
        {
            myCraftRecipe = craftRecipe;
        }
        #endregion

        #endregion
        #region Members

        public CraftRecipe myCraftRecipe;
        #endregion
    }

    /// <summary>
    /// Carries the recipe that has become due for use in RECIPE.
    /// </summary>
    public class CraftRecipeTimeToUseEvent : AbstractEvent
    {
        #region Methods
        #region Constructors

        public CraftRecipeTimeToUseEvent(CraftRecipe recipe)
        {
            RECIPE = recipe;
        }
        #endregion

        #endregion
        #region Members

        public CraftRecipe RECIPE;
        #endregion
    }
}
