/// <summary>
/// The pools of audio sources in SoundController; SC_AMBIENT is the last, since pools are built for
/// 0..SC_AMBIENT. SoundDefinition.Collection stores the value as an int.
/// </summary>
public enum SoundCollections
{
    SC_MUSIC,
    SC_UI,
    SC_ALERT,
    SC_NORMAL,
    SC_AMBIENT
}
