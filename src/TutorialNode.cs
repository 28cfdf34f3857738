/// <summary>
/// The tutorial battles (TutorialController.currentNode), one bit each: a won battle ORs its node
/// into GamePlayer.tutorialStep, and TutorialService moves on its lessons when Node1, Node2,
/// Node3 and Node5 are set (2, 4, 8, 32). The first battle sets tutorialStep to Node0 (1).
/// </summary>
[System.Flags]
public enum TutorialNode
{
	Node0 = 1,
	Node1 = 2,
	Node2 = 4,
	Node3 = 8,
	Node4 = 16,
	Node5 = 32
}
