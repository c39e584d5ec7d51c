/*
 * Looks up translation descriptors by entity type and entity id from an embedded XML resource. The
 * resource is parsed on the first Find call and the result is kept in a static list. Each
 * TranslatingEntityType element becomes one descriptor, and its TranslatingRule children become a
 * map from rule type to element text.
 */
using Ion.Sdk.Ici.Communication.Standard.MI3102.Translator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

internal class EntityTypeRegistry
{
	public static TranslatingEntityDescriptor Find(TranslatingEntityType entityType, int entityId)
	{
		if (EntityTypeRegistry.entityTypes == null)
		{
			EntityTypeRegistry.entityTypes = EntityTypeRegistry.LoadEntityTypes();
		}
		// SingleOrDefault returns null when nothing matches and throws if two descriptors share
		// the same type and id pair.
		return EntityTypeRegistry.entityTypes.SingleOrDefault((TranslatingEntityDescriptor c) => c.EntityType == entityType && c.EntityId == entityId);
	}

	private static List<TranslatingEntityDescriptor> LoadEntityTypes()
	{
		List<TranslatingEntityDescriptor> list = new List<TranslatingEntityDescriptor>();
		XElement xelement = EmbeddedXmlLoader.LoadEmbeddedXml(ResourceTextDecoder.DecodeText("", 62547));
		foreach (XElement xelement2 in xelement.Elements("TranslatingEntityType"))
		{
			// Convert.ToInt32 of a null string gives 0, so a missing Id or RegionId attribute
			// yields 0 rather than an error.
			TranslatingEntityDescriptor c = new TranslatingEntityDescriptor
			{
				EntityType = (TranslatingEntityType)Convert.ToInt32(xelement2.Attribute("Id")?.Value),
				EntityId = Convert.ToInt32(xelement2.Attribute("RegionId")?.Value)
			};
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			foreach (XElement xelement3 in xelement2.Elements("TranslatingRule"))
			{
				string text = xelement3.Attribute("Type")?.Value;
				if (text == null)
				{
					throw new InvalidOperationException();
				}
				// Dictionary.Add throws if one entity repeats a rule Type.
				dictionary.Add(text, xelement3.Value);
			}
			c.Substitutions = dictionary;
			list.Add(c);
		}
		return list;
	}

	private static List<TranslatingEntityDescriptor> entityTypes;
}
