using behavior;

namespace tkd_ai_brain
{
  /// <summary>
  /// A condition: succeeds when EvaluateBool is true, else fails.
  /// </summary>
  public abstract class BoolNode<T> : Node<T>
  {
    public abstract bool EvaluateBool( T state );

    public override Result Update( T state )
    {
      return EvaluateBool( state ) ? Result.Success : Result.Fail;
    }
  }
}
