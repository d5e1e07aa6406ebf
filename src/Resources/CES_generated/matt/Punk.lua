-- A rebel: buys a painting made of many fast, wild strokes.
addCriteria("score.brushStrokes >= 0.06 and score.brushVelocity >= 0.02", { "Loud and wild. I'm buying.", "Now this has some punch!" })
addCriteria("score.brushStrokes < 0.06 or score.brushVelocity < 0.02", { "Yawn.", "Call me when it gets interesting." })

function evaluatePainting(score)
  local buying = criteria[1].func(score)
  local lines = criteria[buying and 1 or 2].dialogues
  return {
    buying = buying,
    dialogue = lines[random.intrange(1, #lines + 1)],
    bid = math.floor(score.basePrice * (1.2 + fame)),
    fameGain = buying and 0.06 or 0
  }
end
