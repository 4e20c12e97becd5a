/// <summary>
/// Behaviour states a villager can be in, such as following or mining.
/// </summary>
public enum VillagerState
{
    IdleSkeptic,
	SkepticReturnToPosition,
    FollowingInnovator,
    MiningWastePile,
    CarryWonder,
    DestroyObject,
    LiveBridge,
    VillagerTrigger,
    ReturnHome,
    MoveTo,
}
