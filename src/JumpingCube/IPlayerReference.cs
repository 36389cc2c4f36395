/*
 * Gives access to the current player and its settings.
 */
namespace JumpingCube
{
    public interface IPlayerReference
    {
        Player GetPlayer();

        PlayerSetting GetPlayerSetting();
    }
}
