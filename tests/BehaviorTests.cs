/*
 * Unit tests for the behavior-tree nodes, with a plain int as the state passed to each update.
 * Flag turns a test function into a boolean node. Counter returns Running until its third call, so
 * each test can see exactly how many updates a child got. The tests then check how selectors,
 * locks, latching waits and resets pass results up.
 */
using System;
using behavior;
using Xunit;

namespace tkd_tests
{
	public class BehaviorTests
	{
		class Flag : tkd_ai_brain.BoolNode<int>
		{
			public Func<int, bool> Test;

			public override bool EvaluateBool(int state)
			{
				return Test(state);
			}
		}

		class Counter : Node<int>
		{
			public int Calls;

			public override Result Update(int state)
			{
				// Pre-increment: calls 1 and 2 return Running, and call 3 and later return
				// Success.
				return ++Calls >= 3 ? Result.Success : Result.Running;
			}

			public override void Reset()
			{
				Calls = 0;
			}
		}

		[Fact]
		public void AnEnteredChainGoesOnThroughItsLock()
		{
			// The chain is entered only on update 0; its lock lets it go on until the counter ends.
			var chain = new SequenceSelector<int>(false);
			var gate = new PrioritySelector<int>(false);
			gate.Add(new Flag { Test = frame => frame == 0 });
			// The branch tried when the flag fails; the Inverter flips the lock's result for the
			// priority selector.
			gate.Add(new Inverter<int>(new LockNode<int>(chain)));
			var counter = new Counter();
			var wait = new UntilSuccess<int>();
			wait.Add(counter);
			chain.Add(gate);
			chain.Add(wait);

			// Update 0: the flag passes and the wait runs counter call 1, so the chain is Running
			// and locked; update 1 is call 2, and update 2 is call 3, Success.
			Assert.Equal(Result.Running, chain.Update(0));
			Assert.True(chain.Locked);
			Assert.Equal(Result.Running, chain.Update(1));
			Assert.Equal(Result.Success, chain.Update(2));
			Assert.False(chain.Locked);
			// Done and no longer locked: the gate shuts, and the latched wait is not run again.
			Assert.Equal(Result.Fail, chain.Update(3));
			// The wait latched its Success, so the counter is not called and keeps Calls at 3.
			Assert.Equal(Result.Success, wait.Update(4));
			Assert.Equal(3, counter.Calls);
			wait.Reset();
			// Reset sets the counter back to 0, so the next call is call 1 and returns Running
			// again.
			Assert.Equal(Result.Running, wait.Update(5));
		}

		[Fact]
		public void ResumingSelectorStartsAtTheRunningChild()
		{
			var first = new behavior.Action<int>();
			var counter = new Counter();
			// With true, the selector goes back to the child that was running instead of starting
			// again from the first.
			var resuming = new SequenceSelector<int>(true);
			resuming.Add(first);
			resuming.Add(counter);
			// The counter reaches Success only on update 2, so update 0 must have got past first
			// to give the counter its first call.
			Assert.Equal(Result.Running, resuming.Update(0));
			first.Clear();
			Assert.Equal(Result.Running, resuming.Update(1));
			Assert.False(first.Triggered);
			Assert.Equal(Result.Success, resuming.Update(2));
		}
	}
}
