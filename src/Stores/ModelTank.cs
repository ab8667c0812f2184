/*
 * An empty class in the Stores namespace with no members.
 */
namespace Stores
{
    public class ModelTank
    {
    }
}
