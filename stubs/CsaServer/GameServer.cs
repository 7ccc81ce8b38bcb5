// Stand-in for a CSA protocol game server (Floodgate and the like are not called here): pairs clients and runs their games.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace CsaServer
{
    /// <summary>
    /// 127.0.0.1で待ち受け、ログインした順に二人ずつ組み合わせて対局させるCSAサーバーです。
    /// </summary>
    public sealed class GameServer : IDisposable
    {
        private readonly TcpListener listener;
        private readonly List<Client> clients = new List<Client>();
        private Client? waiting;
        private int gameCount;

        /// <param name="port">待ち受けるポート(0なら空いているポート)</param>
        /// <param name="totalTime">持ち時間(秒)</param>
        /// <param name="byoyomi">秒読み(秒)</param>
        /// <param name="maxMoves">この手数に達したら引き分けにします</param>
        public GameServer(int port, int totalTime, int byoyomi, int maxMoves)
        {
            TotalTime = totalTime;
            Byoyomi = byoyomi;
            MaxMoves = maxMoves;
            this.listener = new TcpListener(IPAddress.Loopback, port);
            this.listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "CsaServer" }.Start();
        }

        public int Port => ((IPEndPoint)this.listener.LocalEndpoint).Port;
        public int TotalTime { get; }
        public int Byoyomi { get; }
        public int MaxMoves { get; }
        internal bool IsStopped { get; private set; }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var client = new Client(this, this.listener.AcceptTcpClient());
                    lock (this.clients) this.clients.Add(client);
                    new Thread(client.Run) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // 待ち受けを止めると終わります。
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// ログインさせます。同じ名前がログイン中なら断ります。
        /// 待っている人がいればその人と対局を始めます。
        /// </summary>
        internal bool Login(Client client, string name)
        {
            lock (this.clients)
            {
                if (this.clients.Any(c => c.Name == name)) return false;
                client.Name = name;
                client.Send($"LOGIN:{name} OK");
                if (this.waiting == null)
                {
                    this.waiting = client;
                }
                else
                {
                    new Game(this, $"whale-{DateTime.Now:yyyyMMddHHmmss}-{++this.gameCount}", this.waiting, client);
                    this.waiting = null;
                }
                return true;
            }
        }

        internal void Remove(Client client)
        {
            lock (this.clients)
            {
                this.clients.Remove(client);
                if (this.waiting == client) this.waiting = null;
            }
        }

        /// <summary>
        /// 待ち受けをやめ、すべての接続を切ります。
        /// </summary>
        public void Dispose()
        {
            IsStopped = true;
            this.listener.Stop();
            lock (this.clients) this.clients.ToList().ForEach(c => c.Close());
        }
    }

    /// <summary>
    /// 接続している一人のクライアントです。
    /// </summary>
    internal sealed class Client
    {
        private readonly GameServer server;
        private readonly TcpClient tcp;
        private readonly StreamWriter writer;

        public Client(GameServer server, TcpClient tcp)
        {
            this.server = server;
            this.tcp = tcp;
            this.writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
        }

        public string? Name { get; set; }
        public Game? Game { get; set; }

        public void Send(string line)
        {
            Console.WriteLine($"{Name}< {line}");
            try
            {
                lock (this.writer) this.writer.WriteLine(line);
            }
            catch (IOException)
            {
                // 切れた相手には送りません。
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public void Close() => this.tcp.Close();

        public void Run()
        {
            try
            {
                var reader = new StreamReader(this.tcp.GetStream(), new UTF8Encoding(false));
                string? line;
                while ((line = reader.ReadLine()) != null && Handle(line.Trim()))
                {
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                this.server.Remove(this);
                Close();
            }
        }

        /// <summary>
        /// 一行を処理します。接続を切るときはfalseを返します。
        /// </summary>
        private bool Handle(string line)
        {
            Console.WriteLine($"{Name}> {line}");
            if (Name == null)
            {
                var args = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // The third word, the password, is never checked in this stub, and any name not
                // already logged in is accepted. A CSA server answers LOGIN:incorrect to a wrong
                // password.
                if (args.Length == 3 && args[0] == "LOGIN" && this.server.Login(this, args[1])) return true;
                Send("LOGIN:incorrect");
                return false;
            }
            if (line == "LOGOUT")
            {
                Send("LOGOUT:completed");
                return false;
            }
            // REJECT is not handled here and falls through to Play, which ignores it. In the CSA
            // protocol, REJECT cancels the offered game for both players.
            if (line.StartsWith("AGREE")) Game?.Agree(this);
            else if (line.Length > 0) Game?.Play(this, line);
            return true;
        }
    }

    /// <summary>
    /// 一局の進行と持ち時間を管理します。先手は0、後手は1です。
    /// </summary>
    internal sealed class Game
    {
        private static readonly Regex MoveRegex = new Regex(@"^[+-]\d{4}[A-Z]{2}");
        private static readonly string[] Position =
        {
            "P1-KY-KE-GI-KI-OU-KI-GI-KE-KY",
            "P2 * -HI *  *  *  *  * -KA * ",
            "P3-FU-FU-FU-FU-FU-FU-FU-FU-FU",
            "P4 *  *  *  *  *  *  *  *  * ",
            "P5 *  *  *  *  *  *  *  *  * ",
            "P6 *  *  *  *  *  *  *  *  * ",
            "P7+FU+FU+FU+FU+FU+FU+FU+FU+FU",
            "P8 * +KA *  *  *  *  * +HI * ",
            "P9+KY+KE+GI+KI+OU+KI+GI+KE+KY",
            "P+",
            "P-",
            "+",
        };
        private readonly GameServer server;
        private readonly string id;
        private readonly Client[] players;
        private readonly bool[] agreed = new bool[2];
        private readonly int[] remaining;
        private int turn;
        private int moveCount;
        private DateTime moveStart;
        private Timer? timer;
        private bool isOver;

        public Game(GameServer server, string id, Client black, Client white)
        {
            this.server = server;
            this.id = id;
            this.players = new[] { black, white };
            this.remaining = new[] { server.TotalTime, server.TotalTime };
            for (var side = 0; side < 2; side++)
            {
                this.players[side].Game = this;
                SendSummary(side);
            }
        }

        private static char Sign(int side) => side == 0 ? '+' : '-';

        private int Side(Client client) => Array.IndexOf(this.players, client);

        private void SendSummary(int side)
        {
            var lines = new List<string>
            {
                "BEGIN Game_Summary", "Protocol_Version:1.2", "Protocol_Mode:Server", "Format:Shogi 1.0",
                "Declaration:Jishogi 1.1", $"Game_ID:{this.id}", $"Name+:{this.players[0].Name}",
                $"Name-:{this.players[1].Name}", $"Your_Turn:{Sign(side)}", "Rematch_On_Draw:NO", "To_Move:+",
                $"Max_Moves:{this.server.MaxMoves}", "BEGIN Time", "Time_Unit:1sec",
                $"Total_Time:{this.server.TotalTime}", $"Byoyomi:{this.server.Byoyomi}", "Least_Time_Per_Move:0",
                "END Time", "BEGIN Position",
            };
            lines.AddRange(Position);
            lines.Add("END Position");
            lines.Add("END Game_Summary");
            lines.ForEach(this.players[side].Send);
        }

        private void Both(string line) => this.players.ToList().ForEach(p => p.Send(line));

        /// <summary>
        /// 二人とも同意したら対局を始め、先手の時間を計り始めます。
        /// </summary>
        public void Agree(Client client)
        {
            lock (this)
            {
                this.agreed[Side(client)] = true;
                if (this.timer != null || !this.agreed.All(a => a)) return;
                Both($"START:{this.id}");
                this.moveStart = DateTime.Now;
                this.timer = new Timer(_ => CheckTime(), null, 100, 100);
            }
        }

        /// <summary>
        /// 手番の側の指し手、投了(%TORYO)、入玉宣言(%KACHI)を処理します。
        /// 指し手は消費時間(秒、切り捨て)を付けて二人に送ります。
        /// </summary>
        public void Play(Client client, string line)
        {
            lock (this)
            {
                // A move is only checked for the side's sign and the shape of a line such as
                // +7776FU, never for legality. A CSA server ends the game with #ILLEGAL_MOVE for
                // an illegal move.
                var isMove = line[0] == Sign(this.turn) && MoveRegex.IsMatch(line);
                if (this.timer == null || this.isOver || Side(client) != this.turn ||
                    !(isMove || line.StartsWith("%TORYO") || line.StartsWith("%KACHI"))) return;
                var seconds = (int)(DateTime.Now - this.moveStart).TotalSeconds;
                if (seconds > this.remaining[this.turn] + this.server.Byoyomi)
                {
                    End("#TIME_UP", this.turn);
                    return;
                }
                this.remaining[this.turn] = Math.Max(0, this.remaining[this.turn] - seconds);
                if (!isMove)
                {
                    Both($"{line.Substring(0, 6)},T{seconds}");
                    if (line.StartsWith("%TORYO")) End("#RESIGN", this.turn);
                    else End("#JISHOGI", 1 - this.turn);
                    return;
                }
                Both($"{line.Substring(0, 7)},T{seconds}");
                this.turn = 1 - this.turn;
                this.moveStart = DateTime.Now;
                if (++this.moveCount >= this.server.MaxMoves)
                {
                    Both("#MAX_MOVES");
                    Both("#CENSORED");
                    Stop();
                }
            }
        }

        private void CheckTime()
        {
            lock (this)
            {
                if (this.server.IsStopped) Stop();
                if (!this.isOver && (int)(DateTime.Now - this.moveStart).TotalSeconds > this.remaining[this.turn] + this.server.Byoyomi)
                {
                    End("#TIME_UP", this.turn);
                }
            }
        }

        private void End(string reason, int loser)
        {
            Both(reason);
            this.players[loser].Send("#LOSE");
            this.players[1 - loser].Send("#WIN");
            Stop();
        }

        private void Stop()
        {
            this.isOver = true;
            this.timer?.Dispose();
            this.players.ToList().ForEach(p => p.Game = null);
        }
    }
}
