/*
 * Builds EF6 item collections from the csdl, ssdl and msl resources embedded in the program
 * assembly, generates the mapping views and expects no errors from them. It then checks the four
 * entity classes against the conceptual model through their EF4 attributes: scalar property names,
 * nullability and keys, then navigation names, relationships and target roles. Last it checks
 * every assembly-level relationship attribute against its association, end by end, so the
 * generated classes and the model files cannot drift apart without a failing test.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Mapping;
using System.Data.Entity.Core.Metadata.Edm;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using PelvoRo;
using Xunit;
using Ef4 = System.Data.Objects.DataClasses;

namespace WXLog.Tests
{
    /// <summary>
    /// Loads the model that Z_Connection.Initialize names with EF6, which reads the same metadata.
    /// SQL Server's provider stands in for SQL Server Compact's, whose type names are the same.
    /// </summary>
    public class ModelTests
    {
        private static readonly Assembly s_program = typeof(Log).Assembly;

        /// <summary>
        /// Reads the whole resource into a string, applies the edit and returns a reader over that
        /// copy, so disposing the stream here does not affect the caller; an unknown name gives a
        /// null stream, which the StreamReader constructor rejects.
        /// </summary>
        private static XmlReader ReadResource(string name, Func<string, string> edit)
        {
            using (StreamReader reader = new StreamReader(s_program.GetManifestResourceStream(name)))
            {
                return XmlReader.Create(new StringReader(edit(reader.ReadToEnd())));
            }
        }

        [Fact]
        public void ModelLoadsAndMatchesTheClasses()
        {
            EdmItemCollection conceptual = new EdmItemCollection(new[] { ReadResource("Z_Model.csdl", s => s) });
            // The manifest token is swapped along with the provider name, to one the SqlClient
            // provider accepts.
            StoreItemCollection store = new StoreItemCollection(new[] { ReadResource("Z_Model.ssdl",
                s => s.Replace("\"System.Data.SqlServerCe.4.0\"", "\"System.Data.SqlClient\"").Replace("ProviderManifestToken=\"4.0\"", "ProviderManifestToken=\"2008\"")) });
            StorageMappingItemCollection mapping = new StorageMappingItemCollection(conceptual, store, new[] { ReadResource("Z_Model.msl", s => s) });

            List<EdmSchemaError> errors = new List<EdmSchemaError>();
            // Mapping errors are collected in this list, which must stay empty.
            mapping.GenerateViews(errors);
            Assert.Empty(errors);

            foreach (Type type in new[] { typeof(Attachment), typeof(Log), typeof(Tag), typeof(ByteField) })
            {
                Ef4.EdmEntityTypeAttribute entityAttribute = type.GetCustomAttribute<Ef4.EdmEntityTypeAttribute>();
                EntityType entity = conceptual.GetItem<EntityType>(entityAttribute.NamespaceName + "." + entityAttribute.Name);

                var scalars = type.GetProperties().Select(p => new { p.Name, Edm = p.GetCustomAttribute<Ef4.EdmScalarPropertyAttribute>() }).Where(x => x.Edm != null).ToList();
                // Both name lists are sorted, so order is ignored but a property missing on either
                // side fails.
                Assert.Equal(scalars.Select(x => x.Name).OrderBy(n => n), entity.Properties.Select(p => p.Name).OrderBy(n => n));
                foreach (var scalar in scalars)
                {
                    Assert.Equal(scalar.Edm.IsNullable, entity.Properties[scalar.Name].Nullable);
                    Assert.Equal(scalar.Edm.EntityKeyProperty, entity.KeyMembers.Contains(scalar.Name));
                }

                var navigations = type.GetProperties().Select(p => new { p.Name, Edm = p.GetCustomAttribute<Ef4.EdmRelationshipNavigationPropertyAttribute>() }).Where(x => x.Edm != null).ToList();
                Assert.Equal(navigations.Select(x => x.Name).OrderBy(n => n), entity.NavigationProperties.Select(p => p.Name).OrderBy(n => n));
                foreach (var navigation in navigations)
                {
                    NavigationProperty property = entity.NavigationProperties[navigation.Name];
                    Assert.Equal(navigation.Edm.RelationshipName, property.RelationshipType.Name);
                    Assert.Equal(navigation.Edm.TargetRoleName, property.ToEndMember.Name);
                }
            }

            List<Ef4.EdmRelationshipAttribute> relationships = s_program.GetCustomAttributes<Ef4.EdmRelationshipAttribute>().ToList();
            // Exactly three relationship attributes are expected; adding an association to the
            // model means changing this count.
            Assert.Equal(3, relationships.Count);
            foreach (Ef4.EdmRelationshipAttribute relationship in relationships)
            {
                AssociationType association = conceptual.GetItem<AssociationType>(relationship.RelationshipNamespaceName + "." + relationship.RelationshipName);
                Assert.Equal(relationship.IsForeignKey, association.IsForeignKey);
                // Ends are matched by position: Role1 to the first end member, Role2 to the
                // second. Multiplicities are compared as enum names, since the EF4 and EF6 types
                // differ.
                AssertEnd(association.AssociationEndMembers[0], relationship.Role1Name, relationship.Role1Multiplicity.ToString(), relationship.Role1Type);
                AssertEnd(association.AssociationEndMembers[1], relationship.Role2Name, relationship.Role2Multiplicity.ToString(), relationship.Role2Type);
            }
        }

        private static void AssertEnd(AssociationEndMember end, string role, string multiplicity, Type type)
        {
            Assert.Equal(role, end.Name);
            Assert.Equal(multiplicity, end.RelationshipMultiplicity.ToString());
            Assert.Equal(type.Name, ((RefType)end.TypeUsage.EdmType).ElementType.Name);
        }
    }
}
