/*
 * Grid position of a character on the train (wagon index, height layer, depth layer and facing
 * side), with horse and movement flags. It can be cloned and binary serialized. Only wagon, floor,
 * depth and rotation go through the binary stream; the two flags do not.
 */
using System;
using System.IO;
using OptimizedSerialization;
using com.garrarel.coltexpress;

public class CharacterPosition : ICloneable, IOptzSerializable
{
	public int  WagonIndex;
	public EWagonHeightLayer Floor;
	public EWagonDepthLayer Depth;
	public ESide Rotation;
	public bool IsOnHorse;
	public bool InMovement;

	public CharacterPosition()
	{
	}

	/// <summary>
	/// Copies wagon, floor and depth only; Rotation and both flags keep their defaults.
	/// </summary>
	public CharacterPosition(CharacterPosition pos)
	{
		WagonIndex = pos.WagonIndex;
		Floor = pos.Floor;
		Depth = pos.Depth;
	}

	public CharacterPosition(int wagonIndex, EWagonHeightLayer aWagonFloor, EWagonDepthLayer aWagonDepth)
	{
		WagonIndex = wagonIndex;
		Floor = aWagonFloor;
		Depth = aWagonDepth;
	}

	public bool IsOnTop
	{
		get { return Floor == EWagonHeightLayer.Roof; }
	}

	public override string ToString()
	{
		return GetLogInfo();
	}

	public string GetLogInfo()
	{
		string desc = "Wagon " + WagonIndex;
		return desc;
	}

	/// <summary>
	/// Built through the three-value constructor, so the clone carries the same subset as the copy
	/// constructor.
	/// </summary>
	public object Clone()
	{
		return new CharacterPosition(WagonIndex, Floor, Depth);
	}

    /// <summary>
    /// Field order must match WriteBinary exactly; aVersion is not consulted.
    /// </summary>
    public IOptzSerializable ReadBinary(BinaryReader aInput, int aVersion)
    {
        OptzSerializer<int>.Read(aInput, out WagonIndex);
		SerializationUtil.ReadEnum<EWagonHeightLayer>(aInput, out Floor);
		SerializationUtil.ReadEnum<EWagonDepthLayer>(aInput, out Depth);
		SerializationUtil.ReadEnum<ESide>(aInput, out Rotation);
        return this;
    }

    public void WriteBinary(BinaryWriter aOutput)
    {
        OptzSerializer<int>.Write(aOutput, WagonIndex);
		SerializationUtil.WriteEnum<EWagonHeightLayer>(aOutput, Floor);
		SerializationUtil.WriteEnum<EWagonDepthLayer>(aOutput, Depth);
		SerializationUtil.WriteEnum<ESide>(aOutput, Rotation);
    }

    public int CurVersion
    {
        get { return 1; }
    }
}
