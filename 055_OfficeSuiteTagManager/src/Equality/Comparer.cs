/*
 * Decides whether two objects are equal by serializing each one to XML with DataContractSerializer
 * and comparing the two strings. Reference equality, null checks and a runtime type check run
 * first, so serialization happens only for two non-null objects of the same exact type.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace OfficeSuite.TagManager.Equality
{
	public class Comparer
	{
		public static bool AreEqual<T>(T leftSerializable, T rightSerializable, SerializerType comparison) where T : class
		{
			if (ReferenceEquals(leftSerializable, rightSerializable))
				return true;
			if (leftSerializable == null || rightSerializable == null)
				return false;
			// A base instance and a derived instance never compare equal here, even when their
			// data matches.
			if (leftSerializable.GetType() != rightSerializable.GetType())
				return false;

			var left = ConfigToString(leftSerializable, comparison);
			var right = ConfigToString(rightSerializable, comparison);

			return left == right;
		}

		private static string ConfigToString<T>(T objectToSerialize, SerializerType comparison)
		{
			if (comparison == SerializerType.DataContractSerializer)
			{
				// The serializer is built for the static type T, not the runtime type of the
				// argument.
				var serializer = new DataContractSerializer(typeof(T));
				var stringBuilder = new StringBuilder();
				using (var writer = XmlWriter.Create(stringBuilder))
				{
					serializer.WriteObject(writer, objectToSerialize);
					// Flushing before reading the builder makes sure all buffered XML has reached
					// it.
					writer.Flush();
					return stringBuilder.ToString();
				}
			}
			else
				throw new NotImplementedException("Unrecognized 'SerializerType' value.");
		}
	}
}
