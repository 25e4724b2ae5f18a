/*
 * Message classes for the coin toss, batter readiness, commentary, bowling and upgrade costs. Each
 * one passes its own type code to the CricketMessage base constructor, and NetworkManager routes
 * messages by that code. They are marked [Serializable] so that Unity's JsonUtility, which
 * NetworkManager.SendMessage uses, writes their public fields. Incoming messages of these types
 * are read with JsonConvert.
 */
using System;

[Serializable]
public class CoinTossCallMessage : CricketMessage {
    public bool awayCalledHeads;
    
    public CoinTossCallMessage() : base(CricketMessage.COIN_TOSS_CALL) {
    }
}

[Serializable]
public class CoinTossChoiceMessage : CricketMessage {
    public bool choseToBat; 

    public CoinTossChoiceMessage(bool batting) : base(CricketMessage.COIN_TOSS_CHOICE) {
        choseToBat=batting;
    }
}

[Serializable]
public class BatterReadyMessage : CricketMessage {
    public BatterReadyMessage() : base(CricketMessage.BATTER_READY) {
    }
}

[Serializable]
public class CommentaryMessage : CricketMessage {
    public string message;
    
    public CommentaryMessage() : base(CricketMessage.COMMENTARY) {
    }
}

[Serializable]
public class BowlMessage : CricketMessage {
    public BowlMessage() : base(CricketMessage.BOWL) {
    }
}

[Serializable]
public class CoinTossResultMessage : CricketMessage {
    public bool awayWonToss;
    
    public CoinTossResultMessage() : base(CricketMessage.COIN_TOSS_RESULT) {
    }
}

[Serializable]
public class CostsMessage : CricketMessage {
    public int []skillUpgradeCost;

    public CostsMessage() : base(CricketMessage.COSTS) {
    }
}
