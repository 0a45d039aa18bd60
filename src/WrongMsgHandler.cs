namespace Spider
{
}
