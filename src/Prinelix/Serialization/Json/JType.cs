/*
 * Lists six JSON value kinds; NULL comes first, so it is the default.
 */
namespace Prinelix.Serialization.Json
{
    public enum JType
    {
        NULL,
        NUMBER,
        STRING,
        BOOL,
        ARRAY,
        OBJECT,
    }
}
