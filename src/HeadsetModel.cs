/// <summary>
/// Ten headset model values from 0 to 9, with None first.
/// </summary>
public enum HeadsetModel : int
{
	None, Rift, QuestRiftS, Quest2, Vive, ViveIndex, PC, Quest3, TouchPro, TouchPlus
}
