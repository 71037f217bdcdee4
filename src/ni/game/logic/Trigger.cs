/*
 * Turns a condition loaded from serialized data into game events. Each change of the condition
 * publishes a TriggerEvent, and if the condition then holds, the trigger joins a list shared by
 * every Trigger. syncCheckTriggers later re-checks each queued trigger and publishes
 * TriggerCompletedEvent for those still satisfied. unSerialize must run before startListen,
 * stopListen or serialize, since the condition is only created there.
 */
using System;
using System.Collections.Generic;

using App.Jobs;
using ni.events;
using ni.utils.calc;
using ni.serialization;

namespace ni.game.logic {
    public class Trigger : ISerializable {
        private LogicManager myLogicManager;
        
        private ICalcCondition myCondition;
       
        /// <summary>
        /// Shared by all instances; listener callbacks add to it and only syncCheckTriggers removes
        /// from it.
        /// </summary>
        private static List<Trigger> triggersToCheck = new List<Trigger>();

        private string myAction;

        private bool myUnlistenAfterCompleted;

        private string myOp;

        private object myParameter;

        /// <summary>
        /// Together with myFired, this keeps a one-off trigger from completing a second time.
        /// </summary>
        private bool myOneOff;
        private bool myFired;

        public Trigger(LogicManager logicManager, bool oneOff = false) {
            myLogicManager = logicManager;

            myOneOff = oneOff;
        }

        public void startListen() {
            myCondition.startListen(new DelegateVarChanged((ICalcCondition condition) => {
                GameContext.Events.fireEvent<TriggerEvent>(new TriggerEvent(myAction, condition, myCondition));
                
                // TriggerEvent is published on every change, but only a change that leaves the
                // condition true queues the trigger; the IndexOf test keeps it in the list at most
                // once.
                if(!myCondition.check())
                    return;
                if(triggersToCheck.IndexOf(this) == -1)
                    triggersToCheck.Add(this);
            }));
        }

        public static void syncCheckTriggers() {
            if(triggersToCheck.Count == 0)
                return;

            // Walking backwards lets RemoveAt(i) drop an entry without skipping the next one. A
            // trigger whose condition fails here stays queued and is checked again on the next
            // call.
            for(int i = triggersToCheck.Count - 1; i >= 0; i--) {
                var trigger = triggersToCheck[i];

                if(trigger.myFired && trigger.myOneOff)
                    continue;

                if(trigger.myCondition.check()) {
                    // A one-off trigger stops listening on its first completion; any other trigger
                    // stops only when unlistenAfterCompleted is set.
                    if(trigger.myUnlistenAfterCompleted || (!trigger.myFired && trigger.myOneOff))
                        trigger.myCondition.stopListen();

                    GameContext.Events.fireEvent<TriggerCompletedEvent>(new TriggerCompletedEvent(trigger.myAction, trigger.myParameter));

                    trigger.myFired = true;
                    
                    triggersToCheck.RemoveAt(i);
                }
            }
        }

        public void stopListen() {
            myCondition.stopListen();
        }

        public void serialize(JsonSerializer serializer) {
            serializer.add("action", myAction);

            myCondition.serialize(serializer);

            if(myUnlistenAfterCompleted)
                serializer.add("unlistenAfterCompleted", myUnlistenAfterCompleted);
        }


        public void unSerialize(JsonSerializer serializer) {
            // The op must be read first because it selects which condition implementation is
            // built; that condition then reads its own fields from the same serializer at the end.
            myOp = serializer.getString("op", string.Empty);
            myCondition = CalcConditionFabric.create(myLogicManager, myOp);
            
            myAction = serializer.getString("action", string.Empty);

            myUnlistenAfterCompleted = serializer.getBool("unlistenAfterCompleted", false);

            myParameter = serializer.getString("parameter", null);

            myCondition.unSerialize(serializer);
        }

        public void setParameter(object parameter) {
            myParameter = parameter;
        }
        
        public object getParameter() {
            return myParameter;
        }

        public string getAction() {
            return myAction;
        }

        public string getOp() {
            return myOp;
        }

        public ICalcCondition getCondition() {
            return myCondition;
        }
    }
}
