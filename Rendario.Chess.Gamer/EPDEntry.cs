/*
 * Reads an EPD file line by line and builds one EPDEntry per line. Each entry loads its position
 * with the inherited LoadFEN and splits the trailing text into command/operand pairs. EPDFile
 * either keeps every entry for indexed access or, when given an EPDEntryReader, passes each entry
 * to that delegate and keeps none, in which case GetEntry throws. Count counts lines in both
 * modes.
 */
using System;
using System.IO;
using System.Collections;

namespace Rendario.Chess.Gamer {
	public delegate void EPDEntryReader(EPDEntry entry);

	public class EPDFile {
		private ArrayList epdEntries;

		private int count;
		private EPDEntryReader reader;

		public EPDFile(string filename) {
			Load(filename);
		}

		//reads EPD-file and generetes entries using specific EPDEntry Generator
		public EPDFile(string filename,EPDEntryReader reader) {
			this.reader=reader;
			Load(filename);
		}

		public void Load(string filename) {
			if (!File.Exists(filename)) throw new ArgumentException("File "+filename+" doesn't exist.");
			epdEntries=new ArrayList();
			count=0;
			StreamReader sr = File.OpenText(filename);
			// The finally block closes the reader even when an EPDEntry constructor throws on a
			// bad line.
			try {
				for (string s;(s=sr.ReadLine())!=null;) {
					EPDEntry en = new EPDEntry(s);
					if (reader!=null) reader(en);
					else epdEntries.Add(en);
					// Counted in both modes, so Count equals the number of lines read even when
					// epdEntries stays empty.
					count++;
				}
			} finally {
				sr.Close();
			}
		}

		public int Count {
			get {return count;}
		}

		public EPDEntry GetEntry(int index) {
			if (reader!=null) throw new Exception("EPDEntries haven't been stored");
			if (index<0 || index>=epdEntries.Count) throw new ArgumentOutOfRangeException("Argument 'index' is out of range");
			return (EPDEntry)epdEntries[index];
		}
	}

	public class EPDCommand {
		private string cmd;
		private string[] parameters;

		public EPDCommand(string cmd,string paramString) {
			this.cmd=cmd;
			// Split keeps empty pieces, so consecutive separators give empty parameters; "a  b"
			// yields three parameters: "a", "" and "b".
			this.parameters=paramString.Split(new char[] {' ','\t'});
		}

		public string Command {
			get {return cmd;}
		}

		public int ParamCount {
			get {return parameters.Length;}
		}

		public string this[int index] {
			get {
				if (index <0 || index>=ParamCount) throw new ArgumentOutOfRangeException("Index value is out of range");
				return parameters[index];
			}
		}
	}

	public class EPDEntry:Generator {//Instances of this class represent entries in EPD-file
		public EPDCommand[] Commands {
			get {return (EPDCommand[])commands.ToArray(typeof(EPDCommand));}
		}

		ArrayList commands=new ArrayList();

		public EPDEntry(string str):base() {
			// LoadFEN returns the index where the text after the position starts; an index past
			// the end means the line has no commands.
			int i=LoadFEN(str);
			if (i>str.Length) return;	// No commands in entry
			// Trace for " bm Nf3; id x;": state 0 skips spaces, state 1 collects "bm" up to a
			// space, state 2 skips spaces, and state 3 collects "Nf3" up to ';' and adds the
			// command. Any ';' ends the operand. An operand with no closing ';' is never added.
			int state=0;	// 0 - begin, 1 - command, 2 - between command and param, 3 - param
			System.Text.StringBuilder sbCommand=null;
			string command = null;
			System.Text.StringBuilder sbParam = null;
			string param = null;
			for (;i<str.Length;i++) {
				char ch=str[i];
				switch (state) {
					case 0: // outside comment
						if (ch!=' ') {
							state=1;
							sbCommand=new System.Text.StringBuilder();
							sbCommand.Append(ch);
						}
						break;
					case 1: // in comment wait for end
						if (ch==' ') {
							command=sbCommand.ToString();
							state=2;
						} else sbCommand.Append(ch);
						break;
					case 2: // between command and parameter
						if (ch!=' ') {
							state=3;
							sbParam=new System.Text.StringBuilder();
							sbParam.Append(ch);
						}
						break;
					case 3: // in parameter wait for end
						if (ch==';') {
							param=sbParam.ToString();
							state=0;
							commands.Add(new EPDCommand(command,param));
						} else sbParam.Append(ch);
						break;
					default:
						throw new Exception("EPDEntry::EPDEntry : Error reading .EPD file");
				}
			}
		}

		//by default ignores all commands - should be overloaded to perform specific command processes
		public void ProcessCommand(string cmd,string txt) {
			// Only rejects null arguments; no command changes the entry.
			if (cmd==null) throw new ArgumentNullException("cmd");
			if (txt==null) throw new ArgumentNullException("txt");
		}
	}
}
