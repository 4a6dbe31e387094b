namespace QUADATO.Harness.Common.Exceptions
{
    public static class Errors
    {
        /// <summary>
        /// Always throws InvalidResourceException with the formatted message.
        /// </summary>
        public static void InvalidResource(string format, params object[] args)
        {
            throw new InvalidResourceException(args.Length == 0 ? format : string.Format(format, args));
        }
    }
}
