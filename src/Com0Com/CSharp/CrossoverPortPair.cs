namespace Com0Com.CSharp
{
    /// <summary>
    /// A com0com pair: bytes written to one end come out of the other.
    /// </summary>
    public class CrossoverPortPair
    {
        public int PairNumber { get; set; }
        public string PortNameA { get; set; }
        public string PortNameB { get; set; }
    }
}
