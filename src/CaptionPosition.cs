/// <summary>
/// The three places for a caption: the centre, or centred at the top or bottom.
/// </summary>
public enum CaptionPosition
{
	Center,
	CenterTop,
	CenterBottom
}
