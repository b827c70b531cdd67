// Stand-in for MySQL's EF6 provider (not served): the provider manifest, mapping EDM primitive types to MariaDB store types and back.
using System.Data.Entity.Core;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.Xml;

namespace MySql.Data.EntityFramework
{
    public sealed class MySqlProviderManifest : DbXmlEnabledProviderManifest
    {
        public MySqlProviderManifest()
            : base(XmlReader.Create(typeof(MySqlProviderManifest).Assembly.GetManifestResourceStream("MySql.Data.EntityFramework.ProviderManifest.xml")))
        {
        }

        protected override XmlReader GetDbInformation(string informationType)
        {
            throw new ProviderIncompatibleException("The MySql provider offers no " + informationType + ".");
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            string name = storeType.EdmType.Name;
            PrimitiveType edm = StoreTypeNameToEdmPrimitiveType[name];
            switch (name)
            {
                case "varchar":
                case "char":
                    int? length = Facet<int?>(storeType, "MaxLength");
                    return length.HasValue
                        ? TypeUsage.CreateStringTypeUsage(edm, true, name == "char", length.Value)
                        : TypeUsage.CreateStringTypeUsage(edm, true, name == "char");
                case "longtext":
                    return TypeUsage.CreateStringTypeUsage(edm, true, false);
                case "varbinary":
                    int? size = Facet<int?>(storeType, "MaxLength");
                    return size.HasValue ? TypeUsage.CreateBinaryTypeUsage(edm, false, size.Value) : TypeUsage.CreateBinaryTypeUsage(edm, false);
                case "longblob":
                    return TypeUsage.CreateBinaryTypeUsage(edm, false);
                case "decimal":
                    return TypeUsage.CreateDecimalTypeUsage(edm, Facet<byte?>(storeType, "Precision") ?? 18, Facet<byte?>(storeType, "Scale") ?? 2);
                case "datetime":
                    return TypeUsage.CreateDateTimeTypeUsage(edm, Facet<byte?>(storeType, "Precision"));
                case "time":
                    return TypeUsage.CreateTimeTypeUsage(edm, Facet<byte?>(storeType, "Precision"));
                default:
                    return TypeUsage.CreateDefaultTypeUsage(edm);
            }
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            PrimitiveType edm = (PrimitiveType)edmType.EdmType;
            switch (edm.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.String:
                    int? length = Facet<int?>(edmType, "MaxLength");
                    if (Facet<bool?>(edmType, "FixedLength") == true && length <= 255)
                        return TypeUsage.CreateStringTypeUsage(Store("char"), true, true, length.Value);
                    return length <= 16383
                        ? TypeUsage.CreateStringTypeUsage(Store("varchar"), true, false, length.Value)
                        : TypeUsage.CreateDefaultTypeUsage(Store("longtext"));
                case PrimitiveTypeKind.Binary:
                    int? size = Facet<int?>(edmType, "MaxLength");
                    return size <= 65535
                        ? TypeUsage.CreateBinaryTypeUsage(Store("varbinary"), false, size.Value)
                        : TypeUsage.CreateDefaultTypeUsage(Store("longblob"));
                case PrimitiveTypeKind.Decimal:
                    return TypeUsage.CreateDecimalTypeUsage(Store("decimal"), Facet<byte?>(edmType, "Precision") ?? 18, Facet<byte?>(edmType, "Scale") ?? 2);
                case PrimitiveTypeKind.DateTime:
                    return TypeUsage.CreateDateTimeTypeUsage(Store("datetime"), Facet<byte?>(edmType, "Precision"));
                case PrimitiveTypeKind.Time:
                    return TypeUsage.CreateTimeTypeUsage(Store("time"), Facet<byte?>(edmType, "Precision"));
                case PrimitiveTypeKind.Boolean: return TypeUsage.CreateDefaultTypeUsage(Store("bool"));
                case PrimitiveTypeKind.SByte: return TypeUsage.CreateDefaultTypeUsage(Store("tinyint"));
                case PrimitiveTypeKind.Byte: return TypeUsage.CreateDefaultTypeUsage(Store("utinyint"));
                case PrimitiveTypeKind.Int16: return TypeUsage.CreateDefaultTypeUsage(Store("smallint"));
                case PrimitiveTypeKind.Int32: return TypeUsage.CreateDefaultTypeUsage(Store("int"));
                case PrimitiveTypeKind.Int64: return TypeUsage.CreateDefaultTypeUsage(Store("bigint"));
                case PrimitiveTypeKind.Single: return TypeUsage.CreateDefaultTypeUsage(Store("float"));
                case PrimitiveTypeKind.Double: return TypeUsage.CreateDefaultTypeUsage(Store("double"));
                case PrimitiveTypeKind.Guid: return TypeUsage.CreateDefaultTypeUsage(Store("guid"));
                default:
                    throw new ProviderIncompatibleException("The MySql provider does not support the type " + edm.Name + ".");
            }
        }

        // LINQ's StartsWith/EndsWith/Contains with a constant become LIKE with this escape character.
        public override bool SupportsEscapingLikeArgument(out char escapeCharacter)
        {
            escapeCharacter = '~';
            return true;
        }

        public override string EscapeLikeArgument(string argument)
        {
            return argument.Replace("~", "~~").Replace("%", "~%").Replace("_", "~_");
        }

        private PrimitiveType Store(string name)
        {
            return StoreTypeNameToStorePrimitiveType[name];
        }

        private static T Facet<T>(TypeUsage type, string name)
        {
            Facet facet;
            if (type.Facets.TryGetValue(name, false, out facet) && facet.Value != null && !facet.IsUnbounded)
                return (T)facet.Value;
            return default(T);
        }
    }
}
