/*
 * Holds the build target as a mutable static field, Emu by default.
 */
namespace Rendario.TrainingApps.Common
{
	public class Precompile
	{
		public static Target Target = Target.Emu;
	}
}
