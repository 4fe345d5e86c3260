/*
 * Kinds of XML folder processed; declaration order sets processing order.
 */
namespace ExtratorXml.Enums;

public enum TipoXml
{
    Enviadas,
    Enviadas2,
    Canceladas,
    Nfe
}
