/*
 * Holds one event record of id, time, type and string arguments, and converts it to and from a
 * comma-separated line.
 */
using System;

public class ChangeEvent {
	public int id;
	public long time;
	public string type;
	public string[] args;

	public ChangeEvent(int id, long time, string type, string[] args) {
		this.id = id;
		this.time = time;
		this.type = type;
		this.args = new string[args.Length];
		Array.Copy(args, this.args, args.Length);
	}
	
	public ChangeEvent(string csv) {
		string[] split = csv.Split(new char[]{','});
		id = Convert.ToInt32(split[0]);
		time = Convert.ToInt64(split[1]);
		type = split[2];
		args = new string[split.Length - 3];
		Array.Copy(split, 3, args, 0, args.Length);
	}

	public string ToCSV() {
		// The comma before the arguments is written only when there are any, so "5,100,move"
		// parses back with an empty args array.
		return string.Format("{0},{1},{2}{3}", id, time, type, args.Length > 0 ? "," + string.Join(",", args) : "");
	}

	public override string ToString ()
	{
		return string.Format("ChangeEvent id:{0}, time:{1}, type:{2}, args:[{3}]", id, time, type, string.Join(",", args));
	}
}
