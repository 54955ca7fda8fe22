using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Com0Com.CSharp
{
    /// <summary>
    /// Drives com0com's setupc, run in its own folder. Its list and install print each end of a
    /// pair on a line such as "CNCA0 PortName=COM99,HiddenMode=yes".
    /// </summary>
    public class Com0ComSetupCFacade
    {
        private static readonly Regex PortLine = new Regex(@"CNC([AB])(\d+)\s.*?\bPortName=([^,\s]*)");

        private readonly string _setupcPath;
        private readonly ICmdRunner _runner = new CmdRunner();

        public Com0ComSetupCFacade(string setupcPath)
        {
            _setupcPath = setupcPath;
        }

        public IEnumerable<CrossoverPortPair> GetCrossoverPortPairs()
        {
            return ParsePairs(Run("list"));
        }

        /// <summary>
        /// End A is hidden from other programs; end B is the one a user's program opens.
        /// </summary>
        public CrossoverPortPair CreateHiddenPortPair(string nameA, string nameB)
        {
            return ParsePairs(Run("install PortName=" + nameA + ",HiddenMode=yes PortName=" + nameB)).First();
        }

        public void DeletePortPair(int pairNumber)
        {
            Run("remove " + pairNumber);
        }

        /// <summary>
        /// setupc prints the name only where a port already uses it.
        /// </summary>
        public bool BusyName(string name)
        {
            return Run("busynames " + name).Any(l => l.Trim() == name);
        }

        private string[] Run(string args)
        {
            return _runner.RunCommandGetStdOut(Path.GetDirectoryName(_setupcPath), _setupcPath, args);
        }

        private static List<CrossoverPortPair> ParsePairs(string[] lines)
        {
            var pairs = new List<CrossoverPortPair>();
            foreach (Match m in lines.Select(l => PortLine.Match(l)).Where(m => m.Success))
            {
                int number = int.Parse(m.Groups[2].Value);
                CrossoverPortPair pair = pairs.FirstOrDefault(p => p.PairNumber == number);
                if (pair == null)
                {
                    pair = new CrossoverPortPair { PairNumber = number };
                    pairs.Add(pair);
                }
                if (m.Groups[1].Value == "A")
                    pair.PortNameA = m.Groups[3].Value;
                else
                    pair.PortNameB = m.Groups[3].Value;
            }
            return pairs;
        }
    }
}
