// How SoundService plays a sound; the flags combine.
[System.Flags]
public enum SoundOpt
{
	None = 0,
	/// <summary>Repeats until stopped.</summary>
	Loop = 1 << 0,
	/// <summary>Plays on the music channel (music volume), replacing the music playing.</summary>
	IsBGM = 1 << 1,
	/// <summary>Fades the music out while the new music fades in.</summary>
	CrossFade = 1 << 2,
	/// <summary>Starts the new music at the playing music's position, keeping the beat.</summary>
	BeatSync = 1 << 3,
	/// <summary>An effect long enough to be heard at the music volume.</summary>
	LongVolume = 1 << 4,
	/// <summary>Background music: the music channel, looping.</summary>
	BGM = IsBGM | Loop,
}
