/*
 * Wraps one unsigned frame count behind a plain get and set property.
 */
namespace tkd_ai_brain
{
  public struct FrameCount
  {
    private uint _value;

    public uint Value
    {
      get
      {
        return _value;
      }
      set
      {
        _value = value;
      }
    }
  }
}
