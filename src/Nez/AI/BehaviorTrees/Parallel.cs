namespace Nez.AI.BehaviorTrees
{
	/// <summary>
	/// runs all children every tick until one fails at which point it fails too. If all children return success it returns success.
	/// </summary>
	public class Parallel<T> : Composite<T>
	{
		public override TaskStatus Update( T context )
		{
			var success = true;

			for( var i = 0; i < _children.Count; i++ )
			{
				var child = _children[i];
				child.Tick( context );
				// Any failing child ends the tick at once, so children after it are not ticked
				// this frame.
				if( child.Status == TaskStatus.Failure )
					return TaskStatus.Failure;

				if( child.Status != TaskStatus.Success )
					success = false;
			}

			return success ? TaskStatus.Success : TaskStatus.Running;
		}
	}
}
