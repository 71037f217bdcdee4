/*
 * Runs a chain of steps one at a time, carrying a value from step to step and switching to failure
 * handling when a step fails. A JobChain holds ordered action and condition steps plus a cursor.
 * ChainRunner drives it by first calling the chain's Body, then calling RunSteps repeatedly and
 * reacting through four callbacks. An action may return another JobChain, which the runner pushes
 * onto a stack and runs to its end before the outer chain resumes. A pending failure skips actions
 * until some condition step accepts it, and whatever remains when the stack empties goes to the
 * finish or exception delegate.
 */
using System;
using System.Collections.Generic;
using App.Cheats;

namespace App.Jobs
{
	/// <summary>
	/// Per-chain key/value store; when the runner pushes a nested chain, that chain's context gets
	/// the enclosing chain's context as its parent.
	/// </summary>
	public class JobContext
	{
		private JobContext parentContext;
		private readonly Dictionary<string, object> data = new Dictionary<string, object>();

		public JobContext()
		{
		}

		public object GetValue(string key)
		{
			// The Dictionary indexer throws KeyNotFoundException for a key that was never set
			// rather than returning null.
			return data[key];
		}

		public void SetValue(string key, object value)
		{
			data[key] = value;
		}

		public object GetParent()
		{
			return parentContext;
		}

		public void SetParent(JobContext parent)
		{
			parentContext = parent;
		}

	}

	/// <summary>
	/// One step of a chain. isLocker marks a condition step, which runs only while a failure is
	/// pending and receives that failure as its argument.
	/// </summary>
	internal class ChainStep
	{
		private readonly JobChainArgsFunc func;
		private readonly bool isLocker;

		internal ChainStep(JobChainArgsFunc jobChainArgsFunc, bool isLocker)
		{
			func = jobChainArgsFunc;
			this.isLocker = isLocker;
		}

		public bool IsCondition()
		{
			return isLocker;
		}

		public object Run(object arg, JobContext context)
		{
			// A condition that throws counts as returning false, so the failure stays pending and
			// the search moves on to the next condition; actions let their exceptions reach
			// RunSteps.
			if (isLocker)
			{
				try
				{
					return func(arg, context);
				}
				catch (Exception)
				{
					return false;
				}
			}

			return func(arg, context);
		}
	}

	public class JobChain
	{
		private string name;
		internal JobChainMethodProvider Body;
		/// <summary>
		/// Cursor into steps. It only moves forward, so once it passes the last step every later
		/// RunSteps call goes straight to retry.
		/// </summary>
		private int index = 0;
		internal JobContext Context = new JobContext();
		private List<ChainStep> steps = new List<ChainStep>();
		private FrameBudget jobTimeWatcher = new FrameBudget("SlowStep");

		public JobChain(JobChainMethodProvider methodProvider, string name)
		{
			this.name = name;
			this.Body = methodProvider;
		}

		public JobContext GetContext()
		{
			return Context;
		}

		/// <summary>
		/// Advances at most one step per call and reports through exactly one callback: success
		/// after a condition accepts the failure, result or error after an action, and retry when
		/// no suitable step is left.
		/// </summary>
		public void RunSteps(object arg, object condition, ActionStepDelegate success, ActionStepDelegate error, ActionStepDelegate result, ActionStepDelegate retry)
		{
			// With a failure pending, actions are skipped and each condition is tried in order
			// with the failure as its argument; the first one returning true is consumed and ends
			// the call.
			if (condition != null)
			{
				var size = steps.Count;

				while (index < size)
				{
					var step = steps[index];

					if (step.IsCondition())
					{
						var result0 = (bool) step.Run(condition, Context);
						if (result0)
						{
							index++;
							success(null);
							return;
						}
					}

					index++;
				}
			}
			else
			{
				var size = steps.Count;

				while (index < size)
				{
					var step = steps[index];

					// With no failure pending, condition steps are skipped and the first action
					// runs with the current value.
					if (step.IsCondition() == false)
					{
						index++;

						jobTimeWatcher.Restart();
						// result is called inside the try, so an exception thrown while the runner
						// continues from that callback also reaches error. The elapsed time
						// checked below includes that continued work.
						try
						{
							var result0 = step.Run(arg, Context);
							result(result0);
						}
						catch (Exception e)
						{
							error(e);
						}

						if (jobTimeWatcher.GetElapsedSeconds() > 0.1)
						{
							jobTimeWatcher.ReportSlowStep(name);
						}

						return;
					}

					index++;
				}
			}

			// Reached when the cursor passes the last step without running anything.
			retry(null);
		}

		public JobChain AddCondition(JobChainArgsFunc func)
		{
			var step = new ChainStep(func, true);
			steps.Add(step);
			return this;
		}

		public JobChain AddAction(JobChainArgsFunc func)
		{
			var step = new ChainStep(func, false);
			steps.Add(step);
			return this;
		}

		/// <summary>
		/// Each call creates its own runner, but the cursor and context belong to the chain, so
		/// starting the same chain again continues from where it stopped.
		/// </summary>
		public void Start(JobChainArgsFunc finishDelegate, JobChainArgsFunc exceptionDelegate, float warningTimeSeconds = float.PositiveInfinity)
		{
			var runner = new ChainRunner(finishDelegate, exceptionDelegate, warningTimeSeconds);
			runner.Begin(this);
		}
	}

	internal class ChainRunner
	{
		/// <summary>
		/// myArg is the value passed to the next action and finally to the finish delegate;
		/// myCondition is the pending failure, null when there is none.
		/// </summary>
		private object myCondition = null, myArg = null;
		private JobChain builder;
		private JobContext rootContext;
		private JobChainArgsFunc finishChainDelegate;
		private JobChainArgsFunc finishWithExceptionChainDelegate;
		private int currentIteration = 0;
		private readonly Stack<JobChain> stack = new Stack<JobChain>();
		private bool isNextStep = true;
		private FrameBudget jobTimeWatcher = new FrameBudget("JobTimeWatcher");
		private readonly float warningTimeSeconds = float.PositiveInfinity;

		public ChainRunner(JobChainArgsFunc finishChainDelegate, JobChainArgsFunc finishWithExceptionChainDelegate, float warningTimeSeconds = float.PositiveInfinity)
		{
			this.finishChainDelegate = finishChainDelegate;
			this.finishWithExceptionChainDelegate = finishWithExceptionChainDelegate;
			this.warningTimeSeconds = warningTimeSeconds;
		}

		private void setCondition(object condition)
		{
			myCondition = condition;
		}

		private void resetCondition()
		{
			myCondition = null;
		}

		private void setValue(object value)
		{
			myArg = value;
			next();
		}

		private void fail(object result)
		{
			setCondition(result);
			next();
		}

		/// <summary>
		/// These two callbacks are handed to Body. Success replaces the current value and fail
		/// makes its argument the pending failure; both continue the run at once.
		/// </summary>
		private object doSuccess(object result, JobContext context)
		{
			setValue(result);
			return null;
		}

		private object doFail(object result, JobContext context)
		{
			fail(result);
			return null;
		}

		private void check()
		{
			try
			{
				// isNextStep is set to false before Body is called because Body may call doSuccess
				// or doFail synchronously, and the step that follows must go to RunSteps rather
				// than call Body again. An exception thrown by Body becomes the pending failure.
				isNextStep = false;
				builder.Body(new JobChainArgsFunc(doSuccess), new JobChainArgsFunc(doFail));
			}
			catch (Exception e)
			{
				fail(e);
			}
		}

		private void resultCheck(object result = null)
		{
			// A condition accepted the failure, so it is cleared and actions resume with the value
			// myArg held before the failure.
			resetCondition();
			next();
		}

		private void resultError(object result)
		{
			setCondition(result);
			next();
		}

		private void resultSuccess(object result)
		{
			// Only an object whose exact type is JobChain counts as a nested chain. A null result
			// keeps the previous value in myArg.
			if (result != null && result.GetType() == typeof(JobChain))
			{
				pushChain((JobChain) result);
			}
			else if (result != null)
			{
				myArg = result;
			}

			next();
		}

		private void resultNext(object result)
		{
			// The top of the stack is the chain that just ran out, so the first pop returns that
			// same chain. That chain runs RunSteps once more and finds nothing, and the second pop
			// reaches the enclosing chain, which resumes at its cursor with any pending failure.
			popChain();

			if (builder != null)
			{
				next();
			}
			else
			{
				// If a failure is pending and no exception delegate is set, neither delegate is
				// called.
				if (myCondition != null && finishWithExceptionChainDelegate != null)
				{
					finishWithExceptionChainDelegate(myCondition, rootContext);
					return;
				}

				if (myCondition == null && finishChainDelegate != null)
				{
					finishChainDelegate(myArg, rootContext);
				}
			}
		}

		private void doNextStep()
		{
			builder.RunSteps(myArg, myCondition, new ActionStepDelegate(resultCheck), new ActionStepDelegate(resultError), new ActionStepDelegate(resultSuccess), new ActionStepDelegate(resultNext));
		}

		private void pushChain(JobChain chain)
		{
			// For the first chain, the parent becomes rootContext, which Begin has just taken from
			// that same chain.
			if (builder == null)
			{
				chain.GetContext().SetParent(rootContext);
			}
			else
			{
				chain.GetContext().SetParent(builder.GetContext());
			}

			stack.Push(chain);
			builder = chain;
			// A newly pushed chain starts by calling its Body before running any of its steps.
			isNextStep = true;
		}

		private void popChain()
		{
			var st = stack;
			if (st.Count > 0)
			{
				builder = st.Pop();
			}
			else
			{
				builder = null;
			}
		}

		private void step()
		{
			if (isNextStep)
			{
				check();
			}
			else
			{
				doNextStep();
			}
		}

		private void next()
		{
			// currentIteration counts the next calls currently nested on the stack, and the
			// watcher restarts only at the outermost one. Past 100 nested calls, or after more
			// than warningTimeSeconds (infinite by default), the step is queued as a zero-delay
			// job on PrimaryTicker instead of being run by recursion.
			if (currentIteration == 0)
			{
				jobTimeWatcher.Restart();
			}

			currentIteration++;
			var nextIterationTime = jobTimeWatcher.GetElapsedSeconds();
			if (nextIterationTime > warningTimeSeconds || currentIteration > 100)
			{
				GameContext.PrimaryTicker.Add(0, new JobCallback(step), "JobChainIteration", false, 0);
			}
			else
			{
				step();
			}

			currentIteration--;
		}

		public void Begin(JobChain chain)
		{
			rootContext = chain.Context;
			pushChain(chain);
			next();
		}

	}

}
