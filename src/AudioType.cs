/// <summary>
/// Kinds of audio, separating music from sound effects.
/// </summary>
public enum AudioType {
  Music,
  Sound
}
