namespace tkd_ai_brain
{
  /// <summary>
  /// A count of frames.
  /// </summary>
  public struct Time
  {
    public uint Value { get; set; }
  }
}
