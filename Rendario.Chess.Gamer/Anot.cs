/*
 * Stores typed text comments against positions in the move stream inherited from ObjPos. Ant has
 * one slot per stream index, and each slot is null or a CommentSet whose Comment objects stay in
 * insertion order. The Ant* methods pick a slot by stream index and a comment by its position in
 * that slot. The Ln* wrappers first turn the current move number into a stream index through
 * LC[LnCur]. A lookup past MaxCounter, on an empty slot or past the last comment returns 0, null
 * or byte.MaxValue instead of throwing.
 */
using System;
using System.Collections;

namespace Rendario.Chess.Gamer {
	public class Anot:ObjPos 
	{	
		public Anot():base() {
			
		}
		

    		
		private class CommentSet {

			public ArrayList comments;

			public CommentSet() {
				comments=new ArrayList();
			}
		}

		private class Comment {
			public byte type;
			public string text;

			public Comment(byte type,string text) {
				this.type=type;
				this.text=text;
			}
		}
		
		/// <summary>
		/// The slot's CommentSet is created on first use and stored back, so repeated calls with
		/// one Count append to the same list. A Count above MaxCounter is ignored, because Ant
		/// holds slots only for indexes 0..MaxCounter.
		/// </summary>
		public void AntAddComment(int Count,byte flag,string text) {	//Начало хода в варианте
			if (Count>MaxCounter) return;
			CommentSet cs=(CommentSet)Ant[Count];
			if (cs==null) cs=new CommentSet();
			cs.comments.Add(new Comment(flag,text));
			Ant[Count]=cs;
		}

		public int AntGetCommentCount(int Count) {
			if (Count > MaxCounter) return 0;
			CommentSet cs=(CommentSet)Ant[Count];
			if (cs==null) return 0;
			return cs.comments.Count;
		}

		public string AntGetComment(int Count,int n) {
			if (Count > MaxCounter) return null;
			CommentSet cs=(CommentSet)Ant[Count];
			if (cs==null) return null;
			if (n>=cs.comments.Count) return null;
			return ((Comment)cs.comments[n]).text;
		}

		public void AntRemoveComment(int Count,int n) {
			if (Count > MaxCounter) return;
			CommentSet cs=(CommentSet)Ant[Count];
			if (cs==null) return;
			if (n>=cs.comments.Count) return;
			cs.comments.RemoveAt(n);
		}

		public void AntChangeComment(int Count,int n,string newComment) {
			if (Count > MaxCounter) return;
			CommentSet cs=(CommentSet)Ant[Count];
			if (cs==null) return;
			if (n>=cs.comments.Count) return;
			((Comment)cs.comments[n]).text=newComment;
		}

		public void AntChangeType(int Count,int n,byte newType) {
			if (Count > MaxCounter) return;
			CommentSet cs=(CommentSet)Ant[Count];
			if (cs==null) return;
			if (n>=cs.comments.Count) return;
			((Comment)cs.comments[n]).type=newType;
		}

		/// <summary>
		/// byte.MaxValue is the not-found result, so it cannot be told apart from a comment really
		/// typed with that value.
		/// </summary>
		public byte AntGetType(int Count,int n) {
			if (Count > MaxCounter) return byte.MaxValue;
			CommentSet cs=(CommentSet)Ant[Count];
			if (cs==null) return byte.MaxValue;
			if (n>=cs.comments.Count) return byte.MaxValue;
			return ((Comment)cs.comments[n]).type;
		}

		/// <summary>
		/// LC[LnCur] maps the current move number to its stream index, so the comment attaches to
		/// the move at the pointer.
		/// </summary>
		public void LnAddComment(byte flag,string text) {
			AntAddComment(LC[LnCur],flag,text);
		}
		public byte LnGetType(int n) {
			return AntGetType(LC[LnCur],n);
		}
		public string LnGetComment(int n) {
			return AntGetComment(LC[LnCur],n);
		}
		public int LnGetCommentCount() {
			return AntGetCommentCount(LC[LnCur]);
		}
		/// <summary>
		/// Walks the slot's comments in order and returns the text of the first one typed
		/// AntTypes.Markers or MarkersBefore, or null if none matches.
		/// </summary>
		public string GetMarkersComment(int Count) {
			int c = AntGetCommentCount(Count);
            for (int i = 0; i < c; i++) {
                byte t = AntGetType(Count, i);
                if ((t == AntTypes.Markers) || (t == AntTypes.MarkersBefore)) return AntGetComment(Count, i);
            }
            return null;
		}
		public string LnGetMarkersComment() {
			return GetMarkersComment(LC[LnCur]);
		}
	}
}
