using System;

namespace Nez.AI.BehaviorTrees
{
	/// <summary>
	/// ExecuteAction that can also be used as a conditional
	/// </summary>
	public class ExecuteActionConditional<T> : ExecuteAction<T>, IConditional<T>
	{
		/// <summary>
		/// Adds no behavior of its own; it only carries the IConditional marker.
		/// </summary>
		public ExecuteActionConditional( Func<T, TaskStatus> action ) : base( action )
		{}
	}
}
