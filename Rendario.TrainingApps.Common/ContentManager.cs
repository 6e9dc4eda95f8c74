using System;
using System.Collections;
using System.IO;

namespace Rendario.TrainingApps.Common
{
	/// <summary>
	/// Handles the courses: the volumes (*.vol) of a folder, in the order of their file names.
	/// </summary>
	public class ContentManager
	{
		private ArrayList courses;
		private int activeCourseIndex;
		/// <summary>
		/// Gets the number of courses.
		/// </summary>
		public int CourseCount { get { return courses.Count; } }
		/// <summary>
		/// Gets or sets the index of the course in use.
		/// </summary>
		public int ActiveCourseIndex { get { return activeCourseIndex; } set { activeCourseIndex = value; } }
		/// <summary>
		/// Gets the course in use.
		/// </summary>
		public Course ActiveCourse { get { return GetCourse(activeCourseIndex); } }
		/// <summary>
		/// Initializes the new instance of the ContentManager class.
		/// </summary>
		/// <param name="folder">The folder holding the course volumes.</param>
		public ContentManager(string folder)
		{
			string[] files = Directory.GetFiles(folder, "*.vol");
			// GetFiles gives no set order, so the sort makes course indexes follow file names.
			Array.Sort(files);
			courses = new ArrayList();
			foreach (string file in files)
				courses.Add(new Course(file));
			// -1 marks that there are no courses. ActiveCourse then throws.
			activeCourseIndex = courses.Count > 0 ? 0 : -1;
		}
		/// <summary>
		/// Gets the course number <paramref name="index"/>.
		/// </summary>
		public Course GetCourse(int index)
		{
			return (Course) courses[index];
		}
	}
}
