using System.Collections.Generic;

namespace behavior
{
	public abstract class Node<T>
	{
		public abstract Result Update(T state);

		/// <summary>
		/// Forgets all progress, as if the tree had just been built.
		/// </summary>
		public virtual void Reset()
		{
		}

		/// <summary>
		/// Forgets that a chain is under way (selector locks and resume places); nothing else.
		/// </summary>
		public virtual void ClearLock(T state)
		{
		}
	}

	/// <summary>
	/// A leaf that fires: Update marks it Triggered and succeeds. Reset leaves the flag alone, so an
	/// action fired in the update that finished the tree is still reported; only Clear drops it.
	/// </summary>
	public class Action<T> : Node<T>
	{
		public bool Triggered { get; private set; }

		public override Result Update(T state)
		{
			Triggered = true;
			return Result.Success;
		}

		public void Clear()
		{
			Triggered = false;
		}
	}

	/// <summary>
	/// Children run in order of adding while they return the result that moves on. A selector is
	/// locked while its last update returned Running. With resume set it starts its next update at
	/// the child that returned Running, otherwise always at the first child.
	/// </summary>
	public abstract class Selector<T> : Node<T>, ITreeIterable<T>
	{
		protected readonly List<Node<T>> children = new List<Node<T>>();
		/// <summary>
		/// Index of the child that returned Running in the last update, else 0.
		/// </summary>
		protected int running;
		private readonly bool resume;
		private readonly Result next;

		protected Selector(bool resume, Result next)
		{
			this.resume = resume;
			this.next = next;
		}

		public bool Locked { get; private set; }

		public IEnumerable<Node<T>> Nodes
		{
			get { return children; }
		}

		public void Add(Node<T> node)
		{
			children.Add(node);
		}

		/// <summary>
		/// The first child whose result is not the one that moves on decides; else that result. The
		/// lock changes only afterwards, so the chain's LockNodes see the last update's lock.
		/// </summary>
		public override Result Update(T state)
		{
			var result = next;
			int i = resume ? running : 0;
			for (; i < children.Count && result == next; i++)
			{
				result = children[i].Update(state);
			}
			Locked = result == Result.Running;
			running = Locked ? i - 1 : 0;
			return result;
		}

		public override void Reset()
		{
			Locked = false;
			running = 0;
			foreach (var node in children)
				node.Reset();
		}

		public override void ClearLock(T state)
		{
			Locked = false;
			running = 0;
			foreach (var node in children)
				node.ClearLock(state);
		}
	}

	/// <summary>
	/// Stops at the first child that fails or runs and returns its result; succeeds when all succeed.
	/// </summary>
	public class SequenceSelector<T> : Selector<T>
	{
		public SequenceSelector(bool resume) : base(resume, Result.Success)
		{
		}
	}

	/// <summary>
	/// The first child that does not fail decides the result; fails when all fail.
	/// </summary>
	public class PrioritySelector<T> : Selector<T>
	{
		public PrioritySelector(bool resume) : base(resume, Result.Fail)
		{
		}
	}

	public abstract class Decorator<T> : Node<T>, ITreeIterable<T>
	{
		/// <summary>
		/// The selector whose chain this decorator belongs to; may be null.
		/// </summary>
		protected Node<T> parent;
		protected Node<T> child;

		protected Decorator(Node<T> parent, Node<T> child)
		{
			this.parent = parent;
			this.child = child;
		}

		public IEnumerable<Node<T>> Nodes
		{
			get { yield return child; }
		}

		public override void Reset()
		{
			child.Reset();
		}

		public override void ClearLock(T state)
		{
			child.ClearLock(state);
		}
	}

	/// <summary>
	/// Swaps Success and Fail; Running stays Running.
	/// </summary>
	public class Inverter<T> : Decorator<T>
	{
		public Inverter(Node<T> child) : base(null, child)
		{
		}

		public override Result Update(T state)
		{
			switch (child.Update(state))
			{
				case Result.Success:
					return Result.Fail;
				case Result.Fail:
					return Result.Success;
				default:
					return Result.Running;
			}
		}
	}

	/// <summary>
	/// Runs its child and returns Running until the child succeeds; from then on it succeeds without
	/// running the child until it is reset, so a chain that starts from its first child every update
	/// gets past it.
	/// </summary>
	public class UntilSuccess<T> : Decorator<T>
	{
		private bool succeeded;

		public UntilSuccess() : base(null, null)
		{
		}

		public void Add(Node<T> node)
		{
			child = node;
		}

		public override Result Update(T state)
		{
			succeeded = succeeded || child.Update(state) == Result.Success;
			return succeeded ? Result.Success : Result.Running;
		}

		public override void Reset()
		{
			succeeded = false;
			base.Reset();
		}

		public override void ClearLock(T state)
		{
			succeeded = false;
			base.ClearLock(state);
		}
	}

	/// <summary>
	/// Fails while the selector is locked and succeeds otherwise. Not tree-iterable: the selector is
	/// not a child, and walking it would loop back into the chain that holds this node.
	/// </summary>
	public class LockNode<T> : Node<T>
	{
		private readonly Selector<T> parent;

		public LockNode(Selector<T> parent)
		{
			this.parent = parent;
		}

		public override Result Update(T state)
		{
			return parent.Locked ? Result.Fail : Result.Success;
		}
	}

	/// <summary>
	/// Rolls on every update: succeeds with the chance's percentage. Each node has a generator of its
	/// own, seeded by the order the nodes are created in, so that nodes rolling on the same frame do
	/// not roll in step.
	/// </summary>
	public class ChanceNode<T> : Node<T>
	{
		private static uint created;

		private readonly tkd_ai_brain.Chance chance;
		private readonly PseudoRandom random = new PseudoRandom(System.Threading.Interlocked.Increment(ref created));

		public ChanceNode(tkd_ai_brain.Chance chance)
		{
			this.chance = chance;
		}

		public string DebugMessage { get; set; }

		public override Result Update(T state)
		{
			return random.Chance(chance) ? Result.Success : Result.Fail;
		}
	}
}
