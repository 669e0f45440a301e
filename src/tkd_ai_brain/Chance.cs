namespace tkd_ai_brain
{
  /// <summary>
  /// A percentage from 0 (never) to 100 (always).
  /// </summary>
  public struct Chance
  {
    public uint Value { get; set; }
  }
}
