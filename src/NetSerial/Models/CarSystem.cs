/*
 * Holds the id and name of a system that a new tunnel is made for.
 */
namespace NetSerial.Models
{
    public class CarSystem
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
