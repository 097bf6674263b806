namespace Nez.AI.BehaviorTrees
{
	/// <summary>
	/// runs all children every tick until one succeeds at which point it succeeds too. If no children succeed it fails.
	/// </summary>
	public class ParallelSelector<T> : Composite<T>
	{
		public override TaskStatus Update( T context )
		{
			var failure = true;

			for( var i = 0; i < _children.Count; i++ )
			{
				var child = _children[i];
				child.Tick( context );
				// Any succeeding child ends the tick at once, so children after it are not ticked
				// this frame.
				if( child.Status == TaskStatus.Success )
					return TaskStatus.Success;

				if( child.Status != TaskStatus.Failure )
					failure = false;
			}

			// With no children the loop never runs and failure stays true, so an empty node fails.
			return failure ? TaskStatus.Failure : TaskStatus.Running;
		}
	}
	/// <summary>
	/// A Selector node that chooses a single ordering of the children, on start, and then performs Selector logic.
	/// </summary>
	public class RandomSelector<T> : Selector<T>
	{
		/// <summary>
		/// The shuffle reorders the child list in place, so the order holds until the node starts
		/// again.
		/// </summary>
		public override void OnStart()
		{
			// choose our random order of children
			_children.Shuffle();
		}
	}
	/// <summary>
	/// A Sequence node that chooses a single ordering of the children, on start, and then performs Sequence logic.
	/// </summary>
	public class RandomSequence<T> : Sequence<T>
	{
		public override void OnStart()
		{
			// choose our random order of children
			_children.Shuffle();
		}
	}
	/// <summary>
	/// allows a child to execute until it returns success at which point the selector will return success. If a child
	/// returns failure it moves on to the next child. If all of the children fail it returns failure.
	/// </summary>
	public class Selector<T> : Composite<T>
	{
		public Selector( AbortTypes abortType = AbortTypes.None )
		{
			AbortType = abortType;
		}

		/// <summary>
		/// Only one child is ticked per Update. A failure advances the index and reports Running,
		/// so trying the next child costs one more tick.
		/// </summary>
		public override TaskStatus Update( T context )
		{
			// fire off any conditional abort events first
			if( _currentChildIndex != 0 )
				HandleConditionalAborts( context );

			// The node needs at least one child, since index 0 is read without a check.
			var child = _children[_currentChildIndex];
			var status = child.Tick( context );

			if( status != TaskStatus.Failure )
				return status;

			_currentChildIndex++;

			// If all children failed, we failed. Otherwise keep running.
			if( _currentChildIndex == _children.Count )
			{
				// Resetting to 0 lets the next run start again from the first child.
				_currentChildIndex = 0;
				return TaskStatus.Failure;
			}

			return TaskStatus.Running;
		}

		/// <summary>
		/// handles checking the parents IConditionals if they allow us to update them
		/// </summary>
		void HandleConditionalAborts( T context )
		{
			if( _hasLowerPriorityConditionalAbort )
				UpdateLowerPriorityAbortConditional( context, TaskStatus.Failure );

			if( AbortType.Has( AbortTypes.Self ) )
				UpdateSelfAbortConditional( context, TaskStatus.Failure );
		}
	}


	/// <summary>
	/// runs each child in order until one returns failure at which point the sequence will return failure. If a child
	/// returns success it moves on to the next child. If all of the children succeed it returns success.
	/// </summary>
	public class Sequence<T> : Composite<T>
	{
		public Sequence( AbortTypes abortType = AbortTypes.None )
		{
			AbortType = abortType;
		}

		/// <summary>
		/// Only one child is ticked per Update. A success advances the index and reports Running,
		/// so the next child starts on the following tick.
		/// </summary>
		public override TaskStatus Update( T context )
		{
			// fire off any conditional abort events first
			if( _currentChildIndex != 0 )
				HandleConditionalAborts( context );

			var child = _children[_currentChildIndex];
			var status = child.Tick( context );

			if( status != TaskStatus.Success )
				return status;

			_currentChildIndex++;

			// If all children succeeded, we succeeded. Otherwise keep running.
			if( _currentChildIndex == _children.Count )
			{
				// Resetting to 0 lets the next run start again from the first child.
				_currentChildIndex = 0;
				return TaskStatus.Success;
			}

			return TaskStatus.Running;
		}

		/// <summary>
		/// handles checking the parents IConditionals if they allow us to update them
		/// </summary>
		void HandleConditionalAborts( T context )
		{
			if( _hasLowerPriorityConditionalAbort )
				UpdateLowerPriorityAbortConditional( context, TaskStatus.Success );

			if( AbortType.Has( AbortTypes.Self ) )
				UpdateSelfAbortConditional( context, TaskStatus.Success );
		}
	}
}
