/*
 * Option sets for HP color schemes and for numeric-versus-bar display.
 */
namespace ShowEnemyHpMod;

internal enum HpColorScheme
{
    Classic,
    Cosmic,
    Electric,
    Aurora
}

internal enum HpDisplayMode
{
    Numeric,
    Bar
}
