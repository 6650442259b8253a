/// <summary>
/// Two ratings: dislike is 0 and like is 1, by declaration order.
/// </summary>
public enum LikeValue
{
	dislike,
	like
}
