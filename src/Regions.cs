/// <summary>
/// The region numbers PhotonNetworkManager.getRegionCode maps to Photon's cloud regions.
/// </summary>
public enum Regions
{
    Europe = 0,
    US_East = 1,
    Asia = 2,
    Japan = 3,
    Australia = 5,
    US_West = 6,
    SouthAmerica = 7,
    Canada_East = 8,
    SouthKorea = 9,
    India = 10
}
