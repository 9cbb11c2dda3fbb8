/*
 * Declares an empty class with no members in this namespace.
 */
namespace Company.Product.Feature
{
    public class ClassName
    {
        
    }
}
