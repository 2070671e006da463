// Namespaces that the game imports and takes nothing from.
namespace RentaBex.PlayReal.ColtExpress.Domain.DataModel { }
