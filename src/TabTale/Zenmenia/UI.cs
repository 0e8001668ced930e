namespace TabTale.Zenmenia.UI
{
}
