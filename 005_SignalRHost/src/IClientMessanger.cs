/*
 * Contract for sending a text alert; it returns nothing and reports no result.
 */
namespace SignalRHost;

public interface IClientMessanger
{
    void Alert(string message);
}
