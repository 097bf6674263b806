namespace Nez.AI.BehaviorTrees
{
	/// <summary>
	/// always returns failure with the exception of when the child is running
	/// </summary>
	public class AlwaysFail<T> : Decorator<T>
	{
		public override TaskStatus Update( T context )
		{
			Insist.IsNotNull( Child, "child must not be null" );

			var result = Child.Update( context );

			// The child's Success and Failure both map to Failure.
			return result == TaskStatus.Running ? TaskStatus.Running : TaskStatus.Failure;
		}
	}

	/// <summary>
	/// always returns success with the exception of when the child is running
	/// </summary>
	public class AlwaysSucceed<T> : Decorator<T>
	{
		public override TaskStatus Update( T context )
		{
			Insist.IsNotNull( Child, "child must not be null" );

			var result = Child.Update( context );

			return result == TaskStatus.Running ? TaskStatus.Running : TaskStatus.Success;
		}
	}

	/// <summary>
	/// allows us to invert the result of our child tasks
	/// </summary>
	public class Inverter<T> : Decorator<T>
	{
		public override TaskStatus Update( T context )
		{
			Insist.IsNotNull( Child, "child must not be null" );

			var result = Child.Tick( context );

			if( result == TaskStatus.Success )
				return TaskStatus.Failure;

			if( result == TaskStatus.Failure )
				return TaskStatus.Success;

			// Only Running reaches this point, and it passes through unchanged.
			return TaskStatus.Running;
		}
	}

	/// <summary>
	/// keeps running until the child fails, then returns success
	/// </summary>
	public class UntilFail<T> : Decorator<T>
	{
		public override TaskStatus Update( T context )
		{
			Insist.IsNotNull( Child, "child must not be null" );

			var result = Child.Update( context );

			// A succeeding child also counts as Running, so this node ends only when the child
			// fails.
			if( result != TaskStatus.Failure )
				return TaskStatus.Running;

			return TaskStatus.Success;
		}
	}

	/// <summary>
	/// keeps running until the child succeeds, then returns success
	/// </summary>
	public class UntilSuccess<T> : Decorator<T>
	{
		public override TaskStatus Update( T context )
		{
			Insist.IsNotNull( Child, "child must not be null" );

			var result = Child.Tick( context );

			// Failure and Running from the child both keep this node Running, so it never returns
			// Failure.
			if( result != TaskStatus.Success )
				return TaskStatus.Running;

			return TaskStatus.Success;
		}
	}
}
