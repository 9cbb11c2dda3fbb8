/// <summary>
/// Plays Smite's attack (SmiteAction names it as the handler of its psychic AttackEvent): the
/// caster's psi cast and the struck target's death or reaction, as the psychic storm shows them.
/// </summary>
public class SmiteEventSubview : PsychicStormEventSubview
{
}
