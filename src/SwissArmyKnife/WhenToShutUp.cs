/*
 * Five WhenToShutUp cases, numbered from WhenSeen at 0 to Never at 4.
 */
namespace SwissArmyKnife {
    public enum WhenToShutUp {
        WhenSeen,
        WhenClicked,
        WhenReleased,
        WhenToldSo,
        Never
    }
}
