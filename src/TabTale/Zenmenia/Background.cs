namespace TabTale.Zenmenia.Background
{
}
