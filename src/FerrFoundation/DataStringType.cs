/*
 * Members get the implicit values 0 and 1, so reordering them changes their numbers.
 */
namespace Ferr
{
    public enum DataStringType
    {
        Ordered,
        Named,
    }
}
