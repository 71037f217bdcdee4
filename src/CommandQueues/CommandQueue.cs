/*
 * Holds Finish and Cancel requests against entities and applies them either at once or later. The
 * choice depends on whether the supplied update gate reports an update in progress. Deferred
 * requests are pooled Command objects from CommandFactory, and they sit in a list until Flush runs
 * them in the order they were queued. Flush returns each command to the pool and then empties the
 * list. The file also holds two pooled components: BlackboardComponent carries a blackboard
 * reference, and StopHandlerComponent tracks running, stopping and stop-request flags around a
 * stop that completes through a callback.
 */
using Alignments;
using App.Cheats;
using App.Jobs;
using Serialization.Values;

namespace CommandQueues
{
    public class CommandQueue
    {
        private App.Cheats.IUpdateGate gate;
        private CommandFactory commandFactory = new CommandFactory();
        /// <summary>
        /// Commands waiting for Flush, in queue order, which is the order they are applied.
        /// </summary>
        private ActionList<Command> pending = new ActionList<Command>(8);

        public CommandQueue(App.Cheats.IUpdateGate gate)
        {
            this.gate = gate;
        }

        /// <summary>
        /// While the gate reports an update in progress, the activation is recorded as a Finish
        /// command instead of running, so the entity is not changed in the middle of the update.
        /// Otherwise Activate is called immediately. QueueCancel follows the same rule with Retire.
        /// </summary>
        public void QueueFinish(EntityBase target)
        {
            if (gate.IsUpdating())
            {
                Command command = (Command)commandFactory.Obtain();
                command.SetFinishTarget(target);
                pending.Add(command);
            }
            else
            {
                target.Activate();
            }
        }

        public void QueueCancel(EntityBase target)
        {
            if (gate.IsUpdating())
            {
                Command command = (Command)commandFactory.Obtain();
                command.SetCancelTarget(target);
                pending.Add(command);
            }
            else
            {
                target.Retire();
            }
        }

        public bool HasPending()
        {
            return pending.GetCount() > 0;
        }

        /// <summary>
        /// Runs each queued command against its target, Finish as Activate and Cancel as Retire,
        /// and frees each command back to the factory. The list is cleared only after the whole
        /// loop has finished. An empty queue does nothing.
        /// </summary>
        public void Flush()
        {
            for (int index = 0; index < pending.GetCount(); index++)
            {
                Command command = pending.GetAt(index);
                switch (command.kind)
                {
                    case Command.CommandKind.Finish:
                        command.target.Activate();
                        break;
                    case Command.CommandKind.Cancel:
                        command.target.Retire();
                        break;
                }
                commandFactory.Free(command);
            }
            pending.Clear();
        }
    }
}

namespace App.Cheats
{
    /// <summary>
    /// Reusable record of one deferred action: which kind it is and the entity it applies to. The
    /// Set methods overwrite both fields, so a pooled instance can be reused without being reset
    /// first.
    /// </summary>
    public class Command
    {
        public CommandKind kind;
        public EntityBase target;

        public Command()
        {
        }

        public void SetFinishTarget(EntityBase entity)
        {
            kind = CommandKind.Finish;
            target = entity;
        }

        public void SetCancelTarget(EntityBase entity)
        {
            kind = CommandKind.Cancel;
            target = entity;
        }

        public void ClearTarget()
        {
            target = null;
        }

        public enum CommandKind
        {
            Finish = 0,
            Cancel = 1
        }
    }
}

namespace Serialization.Values
{
    /// <summary>
    /// Pool factory that supplies fresh Command instances when CommandQueue obtains one and the
    /// pool has none free.
    /// </summary>
    public class CommandFactory : PoolBase, IPoolFactory, IPoolSizer
    {
        public CommandFactory()
        {
            this.Setup(string.Empty, 256, this, null, null);
        }

        public object CreateNamed(string name)
        {
            return new Command();
        }

        public object Create()
        {
            return new Command();
        }

        public string GetDefaultKey()
        {
            return null;
        }
    }

    public class BlackboardComponent : IComponent
    {
        public ni.ai.b3.Blackboard blackboard;

        public BlackboardComponent()
        {

        }

        public override void Reset()
        {
            blackboard = null;
        }

        /// <summary>
        /// Index from TypeRegistry, passed to GetComponent to look this component up on an entity.
        /// </summary>
        public static int TypeId = TypeRegistry.GetEntry(typeof(BlackboardComponent)).GetIndex();
    }
}

namespace App.Editor.Events
{
    /// <summary>
    /// Per-entity flags that coordinate stopping the animatable in activeObject. Reset puts every
    /// flag back to its default (enabled and running, not stopping, not requested, not forced) and
    /// drops the object reference.
    /// </summary>
    public class StopHandlerComponent : IComponent
    {
        private bool stopping;
        public IAnimatable activeObject;
        private bool stopRequested;
        public bool isForced;
        public bool isEnabled = true;
        private bool running = true;

        public StopHandlerComponent()
        {
        }

        /// <summary>
        /// Needs a non-null activeObject, because it is dereferenced once the first two checks
        /// pass.
        /// </summary>
        public bool CanStop()
        {
            return !IsStopping() && IsRunning() && activeObject.isActive();
        }

        public bool IsRunning()
        {
            return running;
        }

        public bool IsStopRequested()
        {
            return stopRequested;
        }

        public void Play()
        {
            SetRunning(true);
        }

        /// <summary>
        /// A second call while a request is already pending returns early. The wrapper callback
        /// clears the request and the running flag before it invokes the caller's callback.
        /// </summary>
        public void StopWithCallback(Callback callback = null)
        {
            if (stopRequested)
            {
                return;
            }
            Callback onStopped = new Callback(() =>
            {
                stopRequested = false;
                running = false;
                if (callback != null)
                {
                    callback.Invoke();
                }
            });
            // If the finalization call returns false, the component stays marked as stop-requested
            // and running. Later calls then return early until the wrapper runs or
            // ClearStopRequest is called.
            if (!activeObject._sys_stopFinalization(onStopped))
            {
                stopRequested = true;
                running = true;
            }
        }

        public void SetRunning(bool value)
        {
            running = value;
        }

        public bool IsStopping()
        {
            return stopping;
        }

        public void SetStopping(bool value)
        {
            stopping = value;
        }

        public void ClearStopRequest()
        {
            stopRequested = false;
        }

        public override void Reset()
        {
            activeObject = null;
            isEnabled = true;
            stopping = false;
            running = true;
            stopRequested = false;
            isForced = false;
        }

        public static readonly int TypeId = TypeRegistry.GetEntry(typeof(StopHandlerComponent)).GetIndex();
    }
}
