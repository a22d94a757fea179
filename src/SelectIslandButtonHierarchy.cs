/*
 * Island row with a join button and labels for name, players, health, time left and join. It also
 * carries a fork id and an end time as plain data.
 */
using UnityEngine;

public class SelectIslandButtonHierarchy : ScrollButtonBaseHierarchy
{
    public UIButton JoinButton;

    public UILabel NameLabel;
    public UILabel PlayersNumberLabel;
    public UILabel IslandHealthLabel;
    public UILabel TimeLeftLabel;
    public UILabel JoinLabel;

    public string forkId;
    public int endTime;
}
