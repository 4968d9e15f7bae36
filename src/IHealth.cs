/// <summary>
/// Something with a health count that takes typed damage and can die.
/// </summary>
public interface IHealth
{
    int Health { get; }

    void ApplyDamage(int damage, DamageType damageType);

    void Die();
}
