-- A passer-by: buys a painting that someone has clearly spent time on.
addCriteria("score.timeSpent >= 20 and score.brushStrokes >= 0.04", { "Someone put real hours into this. Sold!", "My kitchen needs this." })
addCriteria("score.timeSpent < 20 or score.brushStrokes < 0.04", { "Did you run out of paint?", "My dog paints like that." })

function evaluatePainting(score)
  local buying = criteria[1].func(score)
  local lines = criteria[buying and 1 or 2].dialogues
  sys.log("Pleb judges a painting: " .. tostring(buying))
  return {
    buying = buying,
    dialogue = lines[random.intrange(1, #lines + 1)],
    bid = math.floor(score.basePrice * (1 + fame)),
    fameGain = buying and 0.05 or 0
  }
end
