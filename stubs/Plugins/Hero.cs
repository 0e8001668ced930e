// Stand-in for the hero character-animation plug-in: only its animation ids, as ints the game casts.
namespace hero
{
	public enum animationId { HIT = 1, DANCE_WHILE_SITTING = 2, WIN_KNEEL = 3 }
}
