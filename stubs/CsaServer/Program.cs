// Stand-in for a CSA protocol game server (Floodgate and the like are not called here): the console start.
using System.Globalization;

namespace CsaServer
{
    internal static class Program
    {
        /// <summary>
        /// CsaServer ポート [持ち時間(秒) [秒読み(秒) [最大手数]]]
        /// </summary>
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("使い方: CsaServer ポート [持ち時間(秒) [秒読み(秒) [最大手数]]]");
                return 1;
            }
            var numbers = args.Select(a => int.Parse(a, CultureInfo.InvariantCulture)).ToArray();
            int Arg(int index, int defaultValue) => index < numbers.Length ? numbers[index] : defaultValue;
            using var server = new GameServer(numbers[0], Arg(1, 600), Arg(2, 10), Arg(3, 256));
            Console.WriteLine($"127.0.0.1:{server.Port} で待ち受けています。");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
