/// <summary>
/// Names fifteen sound effects; each clip's integer value follows from its position here.
/// </summary>
public enum SoundClips
{
	WindNoise,
	Whoosh,
	JackpotWin,
	AirplaneStart,
	AirplaneLoop,
	Beep,
	GlassShatter,
	PlaneExplosion,
	BellExplosion,
	BellComingDown,
	JackpotDials,
	BronzeWin,
	SilverWin,
	GoldWin,
	PageFlip
}
