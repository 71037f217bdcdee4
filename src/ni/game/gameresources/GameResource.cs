/*
 * Defines a game resource from JSON and registers its value as a logic variable, along with a
 * companion integer counter that accumulates every increase of that value. unSerialize does all of
 * the setup, serialize writes nothing, and getValue returns the registered variable.
 */
using System;
using App.Jobs;
using ni.game.logic;
using ni.serialization;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;

namespace ni.game.gameresources
{
    public class GameResource : ISerializable
    {
        private Str myName;
        private Str myIcon;
        private Str myIcon2;

        private CalcVarBase myCalcVar;
        private CalcVarBase myCalcVarIncremented;

        public void serialize(JsonSerializer serializer)
        {
        }

        public void unSerialize(JsonSerializer serializer)
        {
            myName = serializer.getStr("name");
            myIcon = serializer.getStr("icon");
            myIcon2 = serializer.getStr("icon2");

            Str type = serializer.getStr("type");
            string range = serializer.getString("range", string.Empty);

            LogicManager logicManager = GameContext.GameLogic;
            Str tag = serializer.getStr("tag");
            // Only the exact type float makes a float variable; any other type, or a missing one,
            // gives an integer variable, and both default to 0 unless the JSON supplies a default.
            if (type == Str.create("float"))
            {
                myCalcVar = logicManager.addVariableFloat(myName, tag, serializer.getFloat("default", 0), range);
            }
            else
            {
                myCalcVar = logicManager.addVariableInt(myName, tag, serializer.getInt("default", 0), range);
            }

            // The counter name is built from the registered variable's name, so a variable gold
            // gets the counter global.gold.incremented.counter.
            myCalcVarIncremented = GameContext.GameLogic.addVariableInt(Str.create("global." + myCalcVar.getName().String + ".incremented.counter"), Str.create("clearAfterLevelLoading"), 0);

            // A variable named workers gets no listener, so this class never feeds its counter.
            if (myCalcVar.getName() != Str.create("workers"))
            {
                myCalcVar.addValueListener(setValueListener);
            }
        }

        public void setValueListener(CalcVarBase calcVar, IComparable oldValue, IComparable newValue)
        {
            float oldVal = TypeConvert.asFloat(oldValue);
            float newVal = TypeConvert.asFloat(newValue);

            // Only increases are counted: going from 10 to 15 adds 5 to the counter, while going
            // from 15 to 12 adds nothing.
            float delta = newVal - oldVal;

            if (delta > 0)
            {
                myCalcVarIncremented.inc(delta);
            }
        }

        public Str getName()
        {
            return myName;
        }

        public Str getIcon()
        {
            // Falls back to the resource name when no icon is given.
            if (!Str.isNullOrEmpty(myIcon))
            {
                return myIcon;
            }

            return myName;
        }

        public Str getIcon2()
        {
            return myIcon2;
        }

        public CalcVarBase getValue()
        {
            return myCalcVar;
        }
    }
}
