/// <summary>
/// Store-side fish: saved data plus sale and buyer state.
/// </summary>
public class FishStoreFish
{
	public enum TankType { FrontShowcase = -2, SideShowcase = -3 }
	public FishData Data;
	
	public bool Sold;
	
	public FishStorePeep PurchasedByPeep;
}
