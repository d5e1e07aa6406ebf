/// <summary>
/// The needs an advertiser answers. No need is defined yet, and nothing reads them.
/// </summary>
public class AIInterestNeeds
{

}
