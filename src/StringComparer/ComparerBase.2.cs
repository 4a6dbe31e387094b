namespace QUADATO.Harness.Common.StringComparer
{
}
