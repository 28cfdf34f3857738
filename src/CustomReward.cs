// One reward shown by the reward popup: the GeneralRewardItem type (1 premium, 2 social, 3 coin,
// 4 energy, 5 hero power, 6 Unit, 7 EvolutionItem) and the object that types 6 and 7 need.
public class CustomReward
{
	public int type;
	public object data;

	public CustomReward(int type, object data)
	{
		this.type = type;
		this.data = data;
	}
}
