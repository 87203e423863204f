/// <summary>
/// A sales floor entry; PurchasedByPeep is set when a visitor claims the fish.
/// </summary>
public class FishStoreFish
{
	public FishData Data;
	
	public bool Sold;
	
	public FishStorePeep PurchasedByPeep;
}
