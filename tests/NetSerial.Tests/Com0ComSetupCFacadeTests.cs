/*
 * Runs Com0ComSetupCFacade against a setupc copied into a fresh temporary folder. The test
 * installs two pairs and checks that a name in use is busy while a free one is not. It then
 * removes the first pair and expects only the second to be listed, with its names intact. The
 * folder is deleted even when an assertion fails.
 */
using Com0Com.CSharp;
using System;
using System.IO;
using Xunit;

namespace NetSerial.Tests
{
    public class Com0ComSetupCFacadeTests
    {
        [Fact]
        public void CreatesListsAndDeletesPairsThroughSetupc()
        {
            // The stand-in keeps its pairs beside itself, so each run gets a folder of its own.
            string dir = Directory.CreateTempSubdirectory().FullName;
            string setupc = Path.Combine(dir, "setupc");
            // The copy is taken from the test's output folder, and the facade runs it with that
            // copy's folder as its working directory.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "setupc"), setupc);
            try
            {
                var facade = new Com0ComSetupCFacade(setupc);

                CrossoverPortPair first = facade.CreateHiddenPortPair("COM99", "COM1");
                CrossoverPortPair second = facade.CreateHiddenPortPair("COM98", "COM2");
                Assert.True(facade.BusyName("COM2"));
                Assert.False(facade.BusyName("COM3"));

                facade.DeletePortPair(first.PairNumber);

                CrossoverPortPair left = Assert.Single(facade.GetCrossoverPortPairs());
                Assert.Equal(second.PairNumber, left.PairNumber);
                Assert.NotEqual(first.PairNumber, left.PairNumber);
                Assert.Equal("COM98", left.PortNameA);
                Assert.Equal("COM2", left.PortNameB);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
