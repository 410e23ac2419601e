/// <summary>
/// FollowEnemy mazes crumble behind the player once play starts.
/// </summary>
public enum MazeMode
{
    Normal,
    FollowEnemy
}
