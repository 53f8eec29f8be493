namespace DALTETEC.Math
{
	public static class DALTETECMath
	{
		// Below this a value counts as zero.
		public const float Epsilon = 1e-5f;
	}
}
