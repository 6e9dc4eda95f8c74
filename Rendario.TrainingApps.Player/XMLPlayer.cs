/*
 * Replays a training task stored as XML annotations on a game held by a Nota object, driving a UI
 * through events and pausing for user input. ParseGamer reads every annotation into before-move
 * and after-move tag trees keyed by move counter and records where each task's start tag lies.
 * StartTask positions the game there and calls Continue, which loops through ProcessMove move by
 * move. When a tag cannot finish, ProcessMove returns false and the loop stops; the host resumes
 * it with Continue after an animation or with ProvideInfo after a reply. Executed flags on the
 * tags keep the progress between these calls.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using Rendario.Chess.Gamer;
using Rendario.TrainingApps.Player.Tags;

namespace Rendario.TrainingApps.Player
{
	#region Event handler delegates
	//========================================================================================
	// TaskStart
	//----------------------------------------------------------------------------------------
	// Description: represents the method that handles the TaskStart event of a Player.
	// Parameters : sender - The source of the event.
	//              e      - A TaskStatusEventArgs that contains message info.
	//========================================================================================
	public delegate void TaskStatusEventHandler(Object sender, TaskStatusEventArgs e);
	//========================================================================================
	// UICommand
	//----------------------------------------------------------------------------------------
	// Description: represents the method that handles the UICommand event of a Player.
	// Parameters : sender - The source of the event.
	//              e      - A UIEventArgs object that contains more info about command.
	//========================================================================================
	public delegate void UIEventHandler(Object sender, UIEventArgs e);
	#endregion
	// ==========================================================================
	//  MainClass = class to replay any XML game.
	// Functions: AddTo()     - adds Tag to hashtable;
	//            Continue()  - executes the tags of the current task.
	// Events   : TaskStart   - Fires when new task has been started;
	//            TaskEnd     - Fires when current task is finished.
	//            UICommand   - Fires on events that change board state.
	// ==========================================================================
	public class XMLPlayer
	{
		/// <summary>
		/// Maps a task ID to the move counter whose before-move annotations hold that task's start
		/// tag.
		/// </summary>
		private Hashtable startPositions;
		/// <summary>
		/// Maps a move counter to one root Tag that merges every before-move annotation at that
		/// counter; afterTags holds the after-move annotations the same way.
		/// </summary>
		private Hashtable beforeTags;
		private Hashtable afterTags;
		private String    curID;
		private StartTag  curStartTag;
		/// <summary>
		/// Counter of the move that ProcessMove handles next; lastCounter keeps the counter from
		/// just before the latest animated move.
		/// </summary>
		private int       curCounter;
		internal int      lastCounter;
		private int       totalMoves;
		/// <summary>
		/// Reply from ProvideInfo, held until an asking tag takes it through GetInfo.
		/// </summary>
		private UserInfo  acquiredInfo;
		private string annotatedMoveString;

		internal Nota   gamer;
		internal Move   curMove;
		/// <summary>
		/// Set by a FinishTag or on reaching the last move; the public Finished also waits for the
		/// onfinish tag.
		/// </summary>
		internal bool   finished;
		/// <summary>
		/// True once the current move has been animated and applied, so the next ProcessMove call
		/// runs the onmove and after-move tags instead of animating again.
		/// </summary>
		internal bool   curBoardMoveMade;
		internal PromptManager promptManager;
		/// <summary>
		/// lastErrors counts wrong answers at the current asking tag and drives the prompts;
		/// totalErrors, totalAttempts and totalAskingTags feed Score.
		/// </summary>
		internal int lastErrors;
		internal int totalAttempts;
		internal int totalErrors;
		internal int totalAskingTags;

		public event EventHandler            PlayerReset;
		public event TaskStatusEventHandler  TaskStart;
		public event TaskStatusEventHandler  TaskEnd;		
		public event UIEventHandler          UICommand;		
		public event EventHandler            AskUser;		

		/// <summary>
		/// Setting the game parses its annotations again and resets all task state; a null value
		/// leaves the old tables in place.
		/// </summary>
		public Nota Gamer {
			get { return gamer; }
			set {
				gamer = value;
				Reset();
			}
		}

		public int LastCounter {
			get { return lastCounter; }
		}

		public int TaskStartCounter {
			get { return (int) startPositions[curID]; }
		}

		//================================================================
		// Returns true if there is no next task to run
		//================================================================
		public bool Finished {
			// True only when finished is set and, if the task has an onfinish tag, that tag has
			// executed too. Continue relies on this to run onfinish again after the move loop
			// ends.
			get { 
				if ( !finished )
					return false;
				if ( ( curStartTag != null ) && ( curStartTag.OnFinish != null ) )
					return curStartTag.OnFinish.Executed;

				return true;
			}
		}

		public String CurID {
			get { return curID; }
		}

		public int TotalScore {
			get {
				if ( curStartTag == null )
					return -1;
				return curStartTag.TotalScore;
			}
		}

		/// <summary>
		/// Cuts TotalScore by a factor of 1 - 1/(1 + totalAskingTags) for each error. For example,
		/// TotalScore 100 with three completed asking tags and two errors gives 100 × 0.75 × 0.75 =
		/// 56.25, returned as 56. When errors equal attempts, including both being zero, the score
		/// is 0, and an unfinished task also scores 0.
		/// </summary>
		public int Score {
			get {
				if ( !Finished )
					return 0;
				double result = TotalScore;
				double penalty = 1.0f / (1 + totalAskingTags);
				for ( int i = 0; i < totalErrors; i++ )
					result *= (1 - penalty);
				if ( totalErrors == totalAttempts )
					result = 0;
				return (int) result;
			}
		}

		public int Penalty {
			get { return totalErrors; }
		}

		public string AnnotatedMoveString
		{
			get { return annotatedMoveString; }
		}


		/// <summary>
		/// Leaves the tables unset and finished false, so StartTask returns false until a game is
		/// assigned through Gamer.
		/// </summary>
		public XMLPlayer()
		{
			promptManager = new PromptManager();
		}

		public XMLPlayer(Nota gamer) : this() {
			this.gamer = gamer;
			Reset();
		}


		#region Public methods
		//================================================================
		// StartTask: sets game position as on given tag
		//================================================================
		public bool StartTask(String id) {
			// Refuses to start while a task is running, including one still waiting on its
			// onfinish tag.
			if ( !Finished ) 
				return false;

			if ( id == null )
				return false;

			if ( !startPositions.ContainsKey(id) )
				return false;
			int cnt = (int) startPositions[id];

			// The counter came from beforeTags in ParseGamer, so this entry exists, but the task's
			// start tag must be a direct child of that root.
			Tag tag = (Tag) beforeTags[cnt];
			curStartTag = tag.Childs.GetTag(TagTypes.Start, id) as StartTag;
			if ( curStartTag == null )
				return false;

			curID            = id;
			curCounter       = cnt;
			lastCounter      = -1;
			// The game is positioned first, so totalMoves and the move string are read at the
			// task's start counter.
			gamer.GoToPosition(cnt, false);
			totalMoves       = gamer.Player;
			annotatedMoveString = gamer.AnnotatedMoveString( cnt, totalMoves, true );
			acquiredInfo     = null;
			finished         = false;
			curBoardMoveMade = false;
            lastErrors   = 0;
			totalErrors    = 0;
			totalAttempts    = 0;
			totalAskingTags = 0;
			curMove          = gamer.LnMove();
			// Drops the prompt data and prompt pattern of any earlier task.
			promptManager.Clear();
			
			OnTaskStart(curStartTag.ID, curStartTag.Caption);

			// Executed flags survive from earlier runs, so they are cleared before any tag runs;
			// the redraw goes out before Continue can send its first animation.
			ClearExecutedFlags();
			OnUICommand(UICommands.BoardRedraw, null);
			Continue();

			return true;
		}

		//================================================================
		// StartTask: sets game position as on first tag
		//================================================================
		public bool StartTask() {
			// Picks the task with the smallest start counter. With no tasks, firstID stays null
			// and StartTask(null) returns false. On equal counters the entry enumerated first
			// wins, because the comparison is strict.
			int minCounter = int.MaxValue;
			Object firstID = null;
			
			foreach(DictionaryEntry entry in startPositions) {
				int cnt = (int) entry.Value;
				if ( cnt < minCounter ) {
					minCounter = cnt;
					firstID = entry.Key;
				}
			}
			return StartTask( (String) firstID );
		}

		//================================================================
		// ProvideInfo sets acquiredInfo object and recursively 
		//         continues game. Used with AskUser tag.
		//================================================================
		public void ProvideInfo(UserInfo info) {
			// The reply is used by the first asking tag that calls GetInfo during this Continue.
			acquiredInfo = info;
			Continue();
		}

		//================================================================
		// Continue: recursively executes game tags
		//================================================================
		public void Continue() {
			// Finished stays false while onfinish is pending; a call in that state skips the loop,
			// because finished is already set, and tries onfinish again.
			if ( Finished )
				return;

			// Each true from ProcessMove means the move is done, so the loop moves to the game's
			// new counter, refreshes the move data, clears the animation flag and ages the timed
			// prompt data. A false means the player waits, and the host must call Continue or
			// ProvideInfo again.
			while ( !finished ) 
				if ( ProcessMove(curCounter) ) {
					// A FinishTag makes ProcessMove return true with finished set, and the break
					// leaves the counters on the finishing move.
					if ( finished ) break;
					curCounter            = gamer.Counter;
					totalMoves++;
					annotatedMoveString = gamer.AnnotatedMoveString(curCounter, totalMoves, false);
					curBoardMoveMade = false;
					curMove               = gamer.LnMove();
					promptManager.TimePassed();
				}
				else
					return;

			if (curStartTag.OnFinish != null)                            // if there is <OnFinish>
				if ( !curStartTag.OnFinish.Execute(this) )               //     and it is not finished yet
					return;

			// TaskEnd fires only after the onfinish tag, if there is one, has executed completely.
			OnTaskEnd(curStartTag.ID, curStartTag.Caption);
		} 
 
		#endregion 
		#region Private methods
		//================================================================
		// Reset: sets all to null
		//================================================================
		private void Reset() {
			// Without a game there is nothing to parse, so the existing state stays as it was.
			if (gamer == null) return;
			ParseGamer();

			curID            = null;
			curStartTag       = null;
			curCounter       = 0;
			acquiredInfo     = null;
			// With finished true and no current start tag, Finished is true, which StartTask
			// requires.
			finished         = true;
			curBoardMoveMade = false;;
			lastErrors       = 0;
			totalErrors    = 0;
			totalAttempts    = 0;
			totalAskingTags = 0;
			promptManager.Clear();
			OnPlayerReset();
		}

		//================================================================
		// ParseGamer: parses annotations to BeforeTags and AfterTags
		//================================================================
		private void ParseGamer() {
			beforeTags     = new Hashtable();
			afterTags      = new Hashtable();
			startPositions = new Hashtable();
			
			// Processing annotations of all moves
			for (int i = 0; i <= gamer.MaxCounter; i++) {
				// Counters run from 0 to MaxCounter inclusive; annotations of types other than
				// Tutor and TutorBefore are ignored.
				int cAnt = gamer.AntGetCommentCount(i);

				// Processing annotations of single move
				for (int j = 0; j < cAnt; j++) {
					int    type = gamer.AntGetType(i, j);
					String docA = gamer.AntGetComment(i, j);

					if (type == AntTypes.Tutor) 
						AddTo(afterTags,  i, docA);
					else if (type == AntTypes.TutorBefore) 
						AddTo(beforeTags, i, docA);
				}
			}

			// Filling the table of start positions
			foreach(DictionaryEntry entry in beforeTags) {
				// Each start tag directly under a before-move root maps its ID to that counter;
				// Hashtable.Add throws if two tasks share an ID or an ID is null.
				int key = (int) entry.Key;
				Tag value = (Tag) entry.Value;
				for ( int i = 0; i < value.Childs.Count; i++ ) {
					StartTag t = value.Childs[i] as StartTag;
					if ( t != null )
						startPositions.Add(t.ID, key);
				}
			}
		}

		//================================================================
		// AddTo    : adds Tag to Hashtable:    key = i, value = tag
		//            if hashtable already has item with the key, 
		//            the elements of given document are added to that tag
		//================================================================
		private void AddTo(Hashtable table, int key, String xmlDoc) {
			// Several annotations at one counter merge into one root Tag, and their top-level
			// nodes are appended in parse order.
			Tag tag;
			if ( table.ContainsKey(key) )
				tag = (Tag) table[key];
			else
				table.Add(key, tag = new Tag());

			// Add current element
			xmlDoc = xmlDoc.TrimStart( "\n\t".ToCharArray() ).TrimEnd("\n\t".ToCharArray());
			// The text, with newline and tab characters trimmed from both ends, is parsed as
			// UTF-8; Load throws XmlException on malformed input.
			MemoryStream s = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xmlDoc));
			XmlDocument doc = new XmlDocument();
			// With no resolver, external DTDs and entities are not fetched.
			doc.XmlResolver = null;
			doc.Load(s);
			// Every top-level node becomes a child, comments included; FromNode turns nodes it
			// does not recognise into Undefined tags, which count as done when they have no
			// children.
			foreach(XmlNode node in doc.ChildNodes)
				tag.Childs.Add( Tag.FromNode(node) );

			s.Close();
		}

		//================================================================
		// ClearExecutedFlags: clears executed flags in all tags
		//================================================================
		private void ClearExecutedFlags() {
			foreach(DictionaryEntry entry in beforeTags) {
				((Tag) entry.Value).ClearExecuted();
			}

			foreach(DictionaryEntry entry in afterTags) {
				((Tag) entry.Value).ClearExecuted();
			}
		}

		//================================================================
		// ProcessMove: execute all the tags assigned with current move
		//================================================================
		private bool ProcessMove(int cnt) {
			// Handles one move across several calls. The before-move tag runs first; once it is
			// done, the move is animated and applied and the method returns false to wait. On the
			// next call, onmove and then the after-move tag run. A blocking tag makes the method
			// return finished, so a FinishTag reads as done and a waiting tag reads as a pause.
			// Executed tags return true at once, which lets each call resume where the last one
			// stopped.
			Tag beforeTag = null;
			Tag afterTag  = null;

			if ( beforeTags.ContainsKey(cnt) )
				beforeTag = (Tag) beforeTags[cnt];

			if ( afterTags.ContainsKey(cnt) )
				afterTag = (Tag) afterTags[cnt];

			if ( ( beforeTag != null ) && ( !beforeTag.Execute(this) ) ) return finished;
			// First we need to animate the move.
			if ( !curBoardMoveMade ) {
				OnUICommand(UICommands.AnimateMove, gamer.LnMove() );

				// lastCounter keeps the counter from before the move; LnGotoAB then steps one move
				// forward.
				lastCounter = gamer.Counter;
				gamer.LnGotoAB(gamer.LnCur + 1, false);
				curBoardMoveMade = true;
				return false;   // "blocking the process for the animation time"
			} 
				// Then we check <onmove> tag
			else if ( (curStartTag.OnMove != null) && ( !curStartTag.OnMove.Execute(this) ) ) return finished;
				// Finishing with <after> 
			else if ( (afterTag != null) && ( !afterTag.Execute(this) )      ) return finished;

			// The onmove tag must run again on the next move, so its flags are cleared once this
			// move completes.
			if ( curStartTag.OnMove != null ) curStartTag.OnMove.ClearExecuted();

			// LnCur past LnTotal means the last move has been played.
			if ( gamer.LnCur == (gamer.LnTotal+1) ) finished = true;

			return true;
		}

		#endregion
		#region Event invokation

		protected virtual void OnPlayerReset() {
			if ( PlayerReset != null )
				PlayerReset(this, EventArgs.Empty);
		}

		protected virtual void OnTaskStart(String id, String caption) {
			if ( TaskStart != null )
				TaskStart( this, new TaskStatusEventArgs(id, caption) );
		}

		protected virtual void OnTaskEnd(String id, String caption) {
			if ( TaskEnd != null )
				TaskEnd( this, new TaskStatusEventArgs(id, caption) );
		}

		internal virtual void OnUICommand(UICommands command, Object data) {
			if ( UICommand != null ) {
				// For BoardRedraw the given data is replaced by a Rules object initialised from
				// the current game; nothing is built when no handler is attached.
				if ( command == UICommands.BoardRedraw ) {
					Rules b = new Rules();
					b.InitFrom(gamer);
					data = b;
				}

				UICommand( this, new UIEventArgs(command, data) );
			}
		}

		internal virtual void OnAskUser(Tag tag) {
			EventArgs e;

			// Question tags become QuestionEventArgs whose answers come in order from child tags,
			// and each child must be an AnswerTag or the cast throws. Movekind tags get
			// MoveEventArgs, and any other tag type raises nothing.
			switch( tag.Type ) {
				case TagTypes.Question: {
					QuestionTag qtag = tag as QuestionTag;
					QuestionEventArgs qargs = new QuestionEventArgs();
					qargs.Kind = qtag.Kind;
					qargs.Text = qtag.Text;
					qargs.Answers = new string[qtag.Childs.Count];
					for ( int i = 0; i < qtag.Childs.Count; i++ )
						qargs.Answers[i] = ((AnswerTag) qtag.Childs[i]).Value;
					e = qargs;
					break;
				}
				case TagTypes.MoveKind: 
					e = new MoveEventArgs();
					break;
				default:
					return;
			}

			if ( AskUser != null )
				AskUser( this, e );
		}
		#endregion

		//================================================================
		internal UserInfo GetInfo() {
			// Hands out the reply once and clears it, so a later asking tag in the same pass sees
			// null and asks again.
			UserInfo ui = acquiredInfo;
			acquiredInfo = null;
			return ui;
		}
	}
}

namespace Rendario.TrainingApps.Player.Tags
{
	#region Tag classes
	#region TagList class
	/// <summary>
	/// Summary description for TagList.
	/// </summary>
	internal class TagList
	{
		private ArrayList tags;

		public TagList()
		{
			tags = new ArrayList();
		}

		public int Count {
			get { return tags.Count; }
		}

		public Tag this[int index] {
			get { return (Tag) tags[index]; }
			set { tags[index] = value; }
		}

		public void Add(Tag tag) {
			tags.Add(tag);
		}

		public Tag[] ToArray() {
			return (Tag[]) tags.ToArray(typeof(Tag));
		}

		/// <summary>
		/// Runs the tags in order and stops at the first one that is not done; executed tags return
		/// true at once, so a later call resumes at the blocking tag.
		/// </summary>
		public bool ExecuteList(XMLPlayer player) {
			foreach(Tag tag in tags)
				if ( !tag.Execute(player) )
					return false;

			return true;
		}

		/// <summary>
		/// Returns the first match, or null when none matches.
		/// </summary>
		public Tag GetTag(TagTypes type) {
			foreach(Tag tag in tags )
				if ( tag.Type == type )
					return tag;
			return null;
		}

		/// <summary>
		/// IDs compare by string value, so a null id matches only tags whose ID is null.
		/// </summary>
		public Tag GetTag(TagTypes type, String id) {
			foreach(Tag tag in tags )
				if ( ( tag.Type == type ) && ( tag.ID == id )  )
					return tag;
			return null;
		}
	}
	#endregion
	#region Tag
	// ===================================================================
	// Tag: base class for all game tags
	// ===================================================================
	internal class Tag
	{
		private TagTypes type;
		/// <summary>
		/// Set once the tag and all its children have finished; ClearExecuted resets it down the
		/// whole tree.
		/// </summary>
		public  bool     Executed;
		public  String   ID;
		public TagList Childs; 

		public TagTypes Type {
			get { return type; }
		}
	
		public Tag() : this(TagTypes.Undefined) {}

		/// <summary>
		/// SetDefaults runs before the type is stored, because the base SetDefaults resets the type
		/// to Undefined; derived overrides run here, before their own constructor bodies.
		/// </summary>
		public Tag(TagTypes type) {
			Childs = new TagList();
			SetDefaults();
			this.type = type;
		}

		public Tag(TagTypes type, XmlNode node) : this(type) {
			if ( node == null )
				return;
			foreach(XmlNode child in node.ChildNodes)
				Childs.Add( FromNode(child) );
		}

		protected virtual void SetDefaults() {
			type = TagTypes.Undefined;
			ID   = null;
		}


		//=================================================================
		// CheckID: true if the tag belongs to the current task
		//=================================================================
		protected bool CheckID(XMLPlayer player) {
			// A tag with no ID belongs to every task.
			if ( ID == null )
				return true;
			return ( ID == player.CurID );
		}


		//=================================================================
		// Default Execute() and ClearExecuted() methods
		//=================================================================
		public virtual bool Execute(XMLPlayer player) {

			// A tag that belongs to another task counts as done without running its children.
			if ( Executed ) return true;
			if ( !CheckID(player) ) {
				Executed = true;
				return Executed;
			}
			Executed = Childs.ExecuteList(player);
			return Executed;
		}
		public virtual void ClearExecuted() {
			Executed = false;
			for ( int i = 0; i < Childs.Count; i++ )
				Childs[i].ClearExecuted();
		}


		//=================================================================
		// FromNode: constructs tag object from node
		//=================================================================
		public static Tag FromNode(XmlNode node) {
			if ( node == null ) return null;
	
			// Element names match case-insensitively; unknown names, text nodes and comment nodes
			// become Undefined tags that only run their children.
			String name = node.Name.ToLower();
			switch( name ) {
				case "start":         return new StartTag(node);		
				case "onstart":       return new OnStartTag(node);
				case "onmove":        return new OnMoveTag(node);
				case "onfinish":      return new OnFinishTag(node);
				case "finish":        return new FinishTag(node);
				case "movekind":      return new MoveKindTag(node);
				case "question":      return new QuestionTag(node);
				case "answer":        return new AnswerTag(node);
				case "promptpattern": return new PromptPatternTag(node);
				case "promptdata":    return new PromptDataTag(node);
				case "prompt":        return new PromptTag(node);
				case "promptitem":    return new PromptItemTag(node);
				default: return new Tag(TagTypes.Undefined, node);
			}
		}

		//===========================================================
		// GetAttributes: returns hashtable with node attributes
		//===========================================================
		public static Hashtable GetAttributes(XmlNode node) {
			if ( node == null )
				return null;

			// Attribute names are lowercased, so two attributes that differ only in case make Add
			// throw.
			XmlAttributeCollection attrs = node.Attributes;
			Hashtable h = new Hashtable();

			foreach (XmlAttribute attr in attrs)
				h.Add( attr.Name.ToLower(), attr.Value );

			return h;
		}
	}
	#endregion
	#region Start Tag
	// ===================================================================
	// StartTag: class for <start> tag
	// ===================================================================
	internal class StartTag : Tag
	{
		public TaskTypes      TaskType;
		public TaskTime       Time;
		public String         Caption;
		public int            TotalScore;
		public OnStartTag     OnStart;
		public OnMoveTag      OnMove;
		public OnFinishTag    OnFinish;
	
		public StartTag() : base(TagTypes.Start) {}
	
		/// <summary>
		/// The base constructor has already built the child tags, so the first onstart, onmove and
		/// onfinish children can be looked up at the end.
		/// </summary>
		public StartTag(XmlNode node) : base(TagTypes.Start, node) {
			Hashtable h = GetAttributes(node);
			if ( h == null )
				return;
			if ( h.ContainsKey("id") ) 
				ID = (String) h["id"];
			// Values other than practice or theory, in any letter case, keep the default Practice.
			if ( h.ContainsKey("tasktype") ) {
				String taskType = ((String) h["tasktype"]).ToLower();
				if ( taskType == "practice" ) 
					TaskType = TaskTypes.Practice;
				else if ( taskType == "theory" ) 
					TaskType = TaskTypes.Theory;
			}
			if ( h.ContainsKey("time") ) 
				Time = new TaskTime( (String) h["time"] );
			if ( h.ContainsKey("caption") ) 
				Caption = (String) h["caption"];
			// Convert.ToInt32 throws FormatException on a non-numeric value.
			if ( h.ContainsKey("totalscore") ) 
				TotalScore = Convert.ToInt32( (String) h["totalscore"] );

			OnStart  = Childs.GetTag(TagTypes.OnStart)  as OnStartTag;
			OnMove   = Childs.GetTag(TagTypes.OnMove)   as OnMoveTag;
			OnFinish = Childs.GetTag(TagTypes.OnFinish) as OnFinishTag;
		}

		protected override void SetDefaults() {
			TaskType = TaskTypes.Practice;
			Time     = null;
			Caption  = null;
			TotalScore = 0;
			base.SetDefaults ();
		}
	
		/// <summary>
		/// Runs only onstart; XMLPlayer runs onmove and onfinish itself, and other children are not
		/// run here.
		/// </summary>
		public override bool Execute(XMLPlayer player) {
			if ( Executed ) return true;
			if ( !CheckID(player) ) {
				Executed = true;
				return Executed;
			}
					
			if ( (OnStart != null) && ( !OnStart.Execute(player) ) ) return false;

			Executed = true;

			return Executed;
		}
	}
	#endregion
	#region Finish Tag
	// ===================================================================
	// FinishTag: class for <finish> tag 
	// ===================================================================
	internal class FinishTag : Tag
	{
		public FinishTag() : base(TagTypes.Finish) {}
	
		public FinishTag(XmlNode node) : base(TagTypes.Finish, node) {
			Hashtable h = GetAttributes(node);
			if ( h == null )
				return;
			if ( h.ContainsKey("id") ) 
				ID = (String) h["id"];
		}

		/// <summary>
		/// Never marks itself executed for the current task, so every call sets finished and
		/// returns false, which stops the surrounding list.
		/// </summary>
		public override bool Execute(XMLPlayer player) {
			if ( !CheckID(player) ) {
				Executed = true;
				return Executed;
			}

			player.finished = true;
			return false;
		}
	}
	#endregion
	#region OnStart tag
	/// <summary>
	/// The onstart, onmove and onfinish tags read only an optional id attribute and otherwise run
	/// their children like the base Tag.
	/// </summary>
	internal class OnStartTag : Tag
	{
		public OnStartTag() : base(TagTypes.OnStart) {}
	
		public OnStartTag(XmlNode node) : base(TagTypes.OnStart, node) {
			Hashtable h = GetAttributes(node);
			if ( h == null )
				return;
			if ( h.ContainsKey("id") ) 
				ID = (String) h["id"];
		}
	}
	#endregion
	#region OnMove tag
	internal class OnMoveTag : Tag
	{
		public OnMoveTag() : base(TagTypes.OnMove) {}

		public OnMoveTag(XmlNode node) : base(TagTypes.OnMove, node) {
			Hashtable h = GetAttributes(node);
			if ( h == null )
				return;
			if ( h.ContainsKey("id") ) 
				ID = (String) h["id"];
		}
	}
	#endregion
	#region OnFinish tag
	internal class OnFinishTag : Tag
	{
		public OnFinishTag() : base(TagTypes.OnFinish) {}
	
		public OnFinishTag(XmlNode node) : base(TagTypes.OnFinish, node) {
			Hashtable h = GetAttributes(node);
			if ( h == null )
				return;
			if ( h.ContainsKey("id") ) 
				ID = (String) h["id"];
		}
	}
	#endregion
	#region AskingTag
	internal class AskingTag : Tag
	{
		/// <summary>
		/// Set after a wrong answer, so the next call without a reply runs WrongRecoverActions
		/// first.
		/// </summary>
		bool needRecover;

		public AskingTag(TagTypes type) : base(type) {}
		public AskingTag(TagTypes type, XmlNode node) : base(type, node) {
		}

		public override void ClearExecuted() {
			base.ClearExecuted();
			needRecover = false;
		}

		/// <summary>
		/// Returns true when the caller should stop without asking. Once lastErrors reaches
		/// PromptsTotal, the tag completes as forced. Otherwise, when PromptsUsed equals
		/// lastErrors, the next prompt is fetched and shown if it is not null; this also happens
		/// before the first answer. For example, the default empty pattern is used up on the first
		/// call with nothing shown; one wrong answer then makes lastErrors 1, equal to
		/// PromptsTotal, so the next call takes the forced path.
		/// </summary>
		private bool CheckPrompts(XMLPlayer player) {
			if ( player.lastErrors >= player.promptManager.PromptsTotal ) {
				Executed = true;
				player.promptManager.Reset();
				player.lastErrors = 0;
				player.totalAskingTags++; 
				player.OnUICommand( UICommands.HidePrompts, null );
				return ForceAnswerActions(player);
			}

			if ( player.lastErrors == player.promptManager.PromptsUsed ) {
				Prompt p = player.promptManager.GetNextPrompt(player);
				if ( p != null ) {
					player.OnUICommand( UICommands.ShowPrompt, p );
					return true;
				}
			}
			
			return false;
		}
	
		/// <summary>
		/// A call without a reply either shows a prompt or counts an attempt and raises AskUser,
		/// then returns false to pause the player. With a reply, CheckAnswer decides: a right
		/// answer completes the tag and resets the prompt state, while a wrong one counts errors
		/// and marks recovery. An action hook that returns true makes Execute return false, so
		/// subclasses change behaviour only through these hooks.
		/// </summary>
		public override sealed bool Execute (XMLPlayer player) {
			if ( Executed ) return true;
			if ( !CheckID(player) ) {
				Executed = true;
				return Executed;
			}

			UserInfo info = player.GetInfo();

			if ( info == null ) { 
				if ( needRecover ) {
					needRecover = false;
					if ( WrongRecoverActions(player) )
						return false;
				}

				if ( CheckPrompts(player) )
					return false;

				player.totalAttempts++;
				player.OnAskUser(this);
				return false;
			}

			if ( CheckAnswer(player, info) ) {
				Executed = true;
				player.promptManager.Reset();
				player.lastErrors = 0;
				player.totalAskingTags++;
				player.OnUICommand( UICommands.HidePrompts, null );
				return !RightAnswerActions(player);
			}
							
			player.lastErrors++;
			player.totalErrors++;
			needRecover = true;
			player.OnUICommand( UICommands.HidePrompts, null );
			return !WrongAnswerActions(player);
		}

		virtual protected bool RightAnswerActions(XMLPlayer player) {return false;}
		virtual protected bool WrongAnswerActions(XMLPlayer player) {return false;}
		virtual protected bool ForceAnswerActions(XMLPlayer player) {return false;}
		virtual protected bool WrongRecoverActions(XMLPlayer player) {return false;}
		/// <summary>
		/// By default the hooks do nothing and every reply counts as right.
		/// </summary>
		virtual protected bool CheckAnswer (XMLPlayer player, UserInfo info) {return true;}
	}
	#endregion
	#endregion
}
