/*
 * Declares the editor's icon names as two enums, EditorMain and Status, nested in an abstract
 * class that carries the IconAtlas attribute and has no other members.
 */
namespace LevelEditor
{
    [IconAtlas]
    public abstract class LogicIcons
    {
        /// <summary>
        /// The values are implicit, so each member's integer is its position; inserting or
        /// reordering shifts every later value and anything stored or indexed by it.
        /// </summary>
        public enum EditorMain
        {
            RefillAll, Expanse, Discount, Undo, Save, FleetAtFleet,
            PremiumShips, StandardShips, Open, PlayerReputation,
            Jobs, AddShipToFleet, Group, Credits, Copy, Jumpgate,
            PlayerFleet, Player, Write, ConnectNode, Corporation,
            Chapter, Finish, Time, Score, Reload, Cargo, Landway,
            Hangar, Mine, Repair, UpgradeAllSpeed, Station, UpgradeAllHull,
            Warning, Node, ShopWare, ShipShop, UpgradeWeapons,
            Dialog, Questlog, Shop, Nations, Send, Enemy, Friend,
            Wormhole, Refuel, Find, Clear, Constellation, Fleet,
            Plus, Minus, Arrow, Settings, Ping, GroupSettings, GroupMinimize, GroupMinimized,
            AddAction, AddCondition, Delete, ShopFolder, FactionFolder, SideJobsFolder, GeneralFolder,
            NumbersFolder, OtherFolder, TimeOver_2, Paste_2
        }

        public enum Status
        {
            /// <summary>
            /// Some names, such as Warning, Friend and Enemy, also appear in EditorMain, but the
            /// two are separate enum types with their own values.
            /// </summary>
            Plus, X, PlusOne, MinusOne, ThumbUp, StopHand, Visible, NotVisible, Tick, Erase, Play, Warning,
            LocationIssue, Question, Stack, Progress, MovingDestination, Finish, Explode, Shop,
            Paint, RemovePaint, Pulse, StopPulse, Protect, End, Equal, NotEqual, Location, ReachDestination,
            Friend, Enemy
        }
    }
}
