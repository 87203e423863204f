/// <summary>
/// An object kept in a SaveObjectList. The list tells each object its position, which decides
/// the save chunk it is stored in.
/// </summary>
public interface ISaveObjectListObject
{
	void SetIndex(int index);
}
