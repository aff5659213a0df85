using System;

namespace PDF
{
	/// <summary>
	/// An indirect object's reference: its object number and generation. Number and generation 0
	/// mark no object.
	/// </summary>
	public struct ObjectId : IEquatable<ObjectId>
	{
		public static readonly ObjectId InvalidObjectId = new ObjectId();

		public uint mObject;

		public uint mGeneration;

		/// <summary>Whether the id names an object: object number 0 names none.</summary>
		public bool IsValid()
		{
			return mObject != 0;
		}

		public bool Equals(ObjectId other)
		{
			return mObject == other.mObject && mGeneration == other.mGeneration;
		}

		public override bool Equals(object obj)
		{
			return obj is ObjectId other && Equals(other);
		}

		public override int GetHashCode()
		{
			return (int)(mObject * 31 + mGeneration);
		}

		public static bool operator ==(ObjectId l, ObjectId r)
		{
			return l.Equals(r);
		}

		public static bool operator !=(ObjectId l, ObjectId r)
		{
			return !l.Equals(r);
		}
	}
}
