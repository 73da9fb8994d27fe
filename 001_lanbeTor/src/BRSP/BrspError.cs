/*
 * Holds a text description of a BRSP error.
 */
namespace BRSP
{
    public class BrspError
    {
        public string Description { get; set; }
    }
}
